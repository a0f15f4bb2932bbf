using Autofac;
using Epiforge.Extensions.Components;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios;

public sealed partial class FolioTimingFormulaManager : SyncDisposable, ITimingFormulaManager
{
    /// <summary>
    /// Every kind declared in the enum, in declaration order. The preset export walks this list.
    /// </summary>
    static readonly IReadOnlyList<TimingFormulaKind> kinds = Enum.GetValues<TimingFormulaKind>();

    readonly AsyncLock applyLock;
    readonly IDataStore dataStore;
    readonly Dictionary<TimingFormulaKind, Guid> defaults;
    readonly Dictionary<Guid, TimingFormulaDefinition> definitions;
    readonly IDynamoCore dynamoCore;
    readonly AsyncProducerConsumerQueue<IDynamoEntity> dynamoCoreEntityDeletedQueue;
    readonly AsyncManualResetEvent dynamoCoreEntityDeletedQueueTerminated;
    readonly IFormulaChecker formulaChecker;
    readonly Lock gate;
    readonly ILifetimeScope lifetimeScope;
    readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    readonly Dictionary<Guid, IRuntimeFormulaNode> runtimeFormulas;

    public static IReadOnlyList<TimingFormulaKind>  Kinds => kinds;

    public event EventHandler?  Changed;

    public Task Initialization { get; }

    /// <summary>
    /// Waits until dynamo is ready, then serializes changes. Runtime formulas for modified or
    /// forced ids are captured before the changes are applied, so they can act as predecessors when
    /// recompiling.
    /// </summary>
    public async Task<bool> ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes)
    {
        ArgumentNullException.ThrowIfNull(changes);

        await dynamoCore.ReadyAsync().ConfigureAwait(false);

        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            var replacedRuntimeFormulas = new Dictionary<Guid, IRuntimeFormulaNode>();
            foreach (var forced in changes.NeedFormula.Concat(changes.Definitions.ModifiedValues.Select(definition => definition.Id)))
            {
                if (runtimeFormulas.TryGetValue(forced, out var runtimeFormula))
                    replacedRuntimeFormulas[forced] = runtimeFormula;
            }

            return await ApplyUnderLockAsync(changes, replacedRuntimeFormulas).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Works on copies first, so a failure during compilation or persistence leaves the live state
    /// untouched. Live state is only swapped in after the store write.
    /// </summary>
    async Task<bool> ApplyUnderLockAsync(TimingFormulaChanges changes, IReadOnlyDictionary<Guid, IRuntimeFormulaNode> replacedRuntimeFormulas)
    {
        var resultingDefinitions = new Dictionary<Guid, TimingFormulaDefinition>(definitions);
        foreach (var id in changes.ClearDefinitions)
            resultingDefinitions.Remove(id);
        foreach (var created in changes.Definitions.CreatedValues)
            resultingDefinitions[created.Id] = created;
        foreach (var modified in changes.Definitions.ModifiedValues)
            resultingDefinitions[modified.Id] = modified;

        var resultingDefaults = new Dictionary<TimingFormulaKind, Guid>(defaults);
        foreach (var kind in changes.ClearDefaults)
            resultingDefaults.Remove(kind);
        foreach (var change in changes.Defaults)
        {
            // A default of Guid.Empty clears that kind's default instead of storing an empty id.
            if (change.NewId == Guid.Empty)
                resultingDefaults.Remove(change.Kind);
            else
                resultingDefaults[change.Kind] = change.NewId;
        }

        var compiler = lifetimeScope.Resolve<CompositeTemporalFormulaCompiler>();
        // Forced ids that no longer have a definition (cleared ones) are dropped, so the lookup
        // below cannot fail.
        var forcedIds = changes.NeedFormula
            .Concat(changes.Definitions.ModifiedValues.Select(definition => definition.Id))
            .Where(resultingDefinitions.ContainsKey)
            .Distinct()
            .ToList();
        // Formulas that depend on changed conventions are also recompiled. Comparing against Empty
        // means every convention-sensitive type gets recompiled.
        foreach (var recompilationType in EntityViewConventions.TypesNeedingRecompilation(changes.Conventions, PresetConventions.Empty))
        foreach (var id in EntityViewConventions.TimingFormulaIds(dynamoCore.DataCache, recompilationType, resultingDefinitions.Values))
        {
            if (!forcedIds.Contains(id))
                forcedIds.Add(id);
        }
        var compiled = new Dictionary<Guid, IRuntimeFormulaNode>();
        foreach (var id in forcedIds)
        {
            var definition = resultingDefinitions[id];
            var predecessor = replacedRuntimeFormulas.TryGetValue(id, out var replaced)
                ? replaced
                : runtimeFormulas.TryGetValue(id, out var retained)
                    ? retained
                    : null;
            // A failed compile drops the formula. Because replaced entries are removed below, that
            // id ends up with no runtime formula.
            if (compiler.Compile(definition.Formula, definition.Kind, definition.Id, definition.Name, fallback: null, predecessor) is { } compiledFormula)
                compiled[id] = compiledFormula;
        }
        var resultingRuntimeFormulas = runtimeFormulas.Where(kvp => !replacedRuntimeFormulas.ContainsKey(kvp.Key))
                                                      .Concat(compiled)
                                                      .ToDictionary(pair => pair.Key, pair => pair.Value);
        foreach (var modified in changes.Definitions.ModifiedValues)
        {
            // Indexing assumes the modified id already exists. A "modified" id that is new throws
            // KeyNotFoundException.
            var previous = definitions[modified.Id];
            // A changed formula or data type also clears the default for its kind, so a default
            // never refers to a formula whose meaning has changed.
            if (previous.Formula != modified.Formula || previous.DataType != modified.DataType)
            {
                resultingRuntimeFormulas.Remove(modified.Id);
                compiled.Remove(modified.Id);
                resultingDefaults.Remove(previous.Kind);
            }
        }
        // Runtime formulas for definitions that no longer exist are removed.
        foreach (var removed in resultingRuntimeFormulas.Keys.Except(resultingDefinitions.Keys).ToList())
            resultingRuntimeFormulas.Remove(removed);

        // Persisted before the in-memory swap, so if the write throws, memory keeps its old state.
        await dataStore.ExecuteCommandAutomaticallyAsync(new ModifyTimingFormulas(changes)).ConfigureAwait(false);

        definitions.Clear();
        foreach (var kvp in resultingDefinitions) definitions[kvp.Key] = kvp.Value;
        defaults.Clear();
        foreach (var kvp in resultingDefaults) defaults[kvp.Key] = kvp.Value;
        this.runtimeFormulas.Clear();
        foreach (var kvp in resultingRuntimeFormulas) this.runtimeFormulas[kvp.Key] = kvp.Value;

        Changed?.Invoke(this, EventArgs.Empty);

        // The return value reflects whether the change set had changes, not whether anything
        // compiled.
        return changes.Changes.Count > 0;
    }

    async Task InitializeAsync()
    {
        List<TimingFormulaDefinition> resultingDefinitions = [];
        Dictionary<TimingFormulaKind, Guid> resultingDefaults = [];
        await foreach (var (id, kind, name, formula) in dataStore.ExecuteCommandAsync(new GetTimingFormulaDefinitions()).ConfigureAwait(false))
        {
            resultingDefinitions.Add(new TimingFormulaDefinition(id, kind, name, formula));
            // The last definition read for a kind becomes its default.
            resultingDefaults[kind] = id;
        }

        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            foreach (var definition in resultingDefinitions)
                definitions[definition.Id] = definition;
            foreach (var kvp in resultingDefaults)
                defaults[kvp.Key] = kvp.Value;
        }

        // Circularity checks run after definitions are loaded, in order: status, action, composite
        // prerequisites.
        await DetectStatusFormulaCircularityAsync().ConfigureAwait(false);
        await DetectActionFormulaCircularityAsync().ConfigureAwait(false);
        await DetectCompositePrerequisiteCircularityAsync().ConfigureAwait(false);
    }

    async Task ProcessDynamoCoreEntityDeletedQueueAsync()
    {
        // Runs until CompleteAdding drains the queue, then signals termination so TerminateAsync
        // can return.
        while (await dynamoCoreEntityDeletedQueue.OutputAvailableAsync().ConfigureAwait(false))
        {
            var dynamoEntity = await dynamoCoreEntityDeletedQueue.DequeueAsync().ConfigureAwait(false);
            bool hadFormulaChanges = false;
            using (await applyLock.LockAsync().ConfigureAwait(false))
            using (var deleteEntityTimingFormulasFromCache = await dataStore.ExecuteCommandAsync(new DeleteEntityTimingFormulasFromCache(dynamoEntity.Id)).ConfigureAwait(false))
            {
                // Every returned definition is reloaded and becomes the default for its kind, and
                // its results are dispatched again.
                await foreach (var (id, kind, name, formula) in dataStore.ExecuteCommandAsync(new GetTimingFormulaDefinitions()).ConfigureAwait(false))
                {
                    hadFormulaChanges = true;
                    var definition = new TimingFormulaDefinition(id, kind, name, formula);
                    definitions[id] = definition;
                    defaults[kind] = id;
                    // Kind is tested as flags, and the status flag wins when both are set.
                    if ((kind & TimingFormulaKind.Status) != 0 && formula is not null)
                        dynamoCore.DataCache.DispatchNewStatusFormulaResults(id, StatusFormulaEvaluator.EvaluateAll(dynamoCore.DataCache, id, formula));
                    else if ((kind & TimingFormulaKind.Action) != 0 && formula is not null)
                        dynamoCore.DataCache.DispatchNewActionFormulaResults(id, ActionFormulaEvaluator.EvaluateAll(dynamoCore.DataCache, id, formula, dataStore));
                }
            }
            if (hadFormulaChanges)
                MaterializedWorkItemCausalityGraph.NotifyTimingFormulaCausalityInvalidated();
        }
        dynamoCoreEntityDeletedQueueTerminated.Set();
    }

    /// <summary>
    /// Stops accepting deletions and waits for the ones already queued to be processed.
    /// </summary>
    public async ValueTask TerminateAsync()
    {
        dynamoCoreEntityDeletedQueue.CompleteAdding();
        await dynamoCoreEntityDeletedQueueTerminated.WaitAsync().ConfigureAwait(false);
    }
}
