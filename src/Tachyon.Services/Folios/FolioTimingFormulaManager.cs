/*
 * Keeps the workspace's timing formula definitions, the default formula id for each kind, and
 * runtime forms of the formulas that pass the checker. It loads them from the data store at
 * construction and serves snapshots and live per-person timing values from them. An apply first
 * builds the resulting definitions, defaults and runtime formulas on copies, then writes the
 * changes to the data store, then swaps all three maps under the gate and raises Changed. Entity
 * deletions in the dynamo core are queued by the event handler and handled one at a time by a
 * background loop that rewrites and stores the affected formulas. The async lock orders
 * initialization, applies and deletion rewrites against each other, while the gate covers the
 * short synchronous reads and swaps.
 */
using System.Linq.Expressions;
using Autofac;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios;

public sealed partial class FolioTimingFormulaManager : SyncDisposable, ITimingFormulaManager
{
    /// <summary>
    /// Every value of TimingFormulaKind, exposed through Kinds.
    /// </summary>
    static readonly IReadOnlyList<TimingFormulaKind> kinds = Enum.GetValues<TimingFormulaKind>();

    /// <summary>
    /// An async lock rather than a monitor, because it is held across awaits on the data store.
    /// </summary>
    readonly AsyncLock applyLock;
    readonly IDataStore dataStore;
    /// <summary>
    /// Kind to the id of its default formula; applies drop any entry whose id no longer has a
    /// definition.
    /// </summary>
    readonly Dictionary<TimingFormulaKind, Guid> defaults;
    readonly Dictionary<Guid, TimingFormulaDefinition> definitions;
    readonly IDynamoCore dynamoCore;
    /// <summary>
    /// Filled only by the EntityDeleted handler and drained by
    /// ProcessDynamoCoreEntityDeletedQueueAsync.
    /// </summary>
    readonly AsyncProducerConsumerQueue<IDynamoEntity> dynamoCoreEntityDeletedQueue;
    /// <summary>
    /// Set when the deletion loop ends, which is what TerminateAsync waits for.
    /// </summary>
    readonly AsyncManualResetEvent dynamoCoreEntityDeletedQueueTerminated;
    readonly IFormulaChecker formulaChecker;
    /// <summary>
    /// Taken for the reads in GetSnapshot and ObserveTiming and for the in-memory swaps, and never
    /// held across an await.
    /// </summary>
    readonly Lock gate;
    readonly ILifetimeScope lifetimeScope;
    readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    /// <summary>
    /// An id without an entry either failed the check or had its body changed by an update;
    /// ObserveTiming compiles such a definition on demand.
    /// </summary>
    readonly Dictionary<Guid, IRuntimeFormulaNode> runtimeFormulas;

    public FolioTimingFormulaManager(IDataStore dataStore, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, ILifetimeScope lifetimeScope, IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
    {
        this.dataStore = dataStore;
        this.dynamoCore = dynamoCore;
        this.formulaChecker = formulaChecker;
        this.lifetimeScope = lifetimeScope;
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        applyLock = new();
        defaults = [];
        definitions = [];
        dynamoCoreEntityDeletedQueue = new();
        dynamoCoreEntityDeletedQueueTerminated = new();
        gate = new();
        runtimeFormulas = [];
        dynamoCore.EntityDeleted += DynamoCoreEntityDeleted;
        // Not awaited; the loop runs until TerminateAsync completes the queue.
        _ = ProcessDynamoCoreEntityDeletedQueueAsync();
        // ApplyTimingFormulaChangesAsync awaits this task before it takes the lock.
        Initialization = InitializeAsync();
    }

    public static IReadOnlyList<TimingFormulaKind>  Kinds => kinds;

    public event EventHandler?  Changed;

    public Task Initialization { get; }

    public async Task<bool> ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes)
    {
        ArgumentNullException.ThrowIfNull(changes);

        await Initialization.ConfigureAwait(false);

        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            var replacedRuntimeFormulas = new Dictionary<Guid, IRuntimeFormulaNode>();
            // Captures the current runtime forms of updated formulas so that ApplyUnderLockAsync
            // leaves them out of the carried-over set and only their fresh compilations remain.
            foreach (var forced in (changes.UpdatedFormulas ?? []).Select(definition => definition.Id))
            {
                if (runtimeFormulas.TryGetValue(forced, out var runtimeFormula))
                    replacedRuntimeFormulas[forced] = runtimeFormula;
            }

            return await ApplyUnderLockAsync(changes, replacedRuntimeFormulas).ConfigureAwait(false);
        }
    }

    async Task<bool> ApplyUnderLockAsync(TimingFormulaChanges changes, IReadOnlyDictionary<Guid, IRuntimeFormulaNode> replacedRuntimeFormulas)
    {
        // Works on copies, so the live maps stay untouched if anything fails before the swap.
        // Deletions run before creations and updates, so an id that is both deleted and created
        // survives.
        var resultingDefinitions = new Dictionary<Guid, TimingFormulaDefinition>(definitions);
        foreach (var id in changes.DeletedFormulaIds ?? [])
            resultingDefinitions.Remove(id);
        foreach (var created in changes.CreatedFormulas ?? [])
            resultingDefinitions[created.Id] = created;
        foreach (var modified in changes.UpdatedFormulas ?? [])
            resultingDefinitions[modified.Id] = modified;

        var resultingDefaults = new Dictionary<TimingFormulaKind, Guid>(defaults);
        // Materialized with ToList before removing entries. If the Label default's formula is
        // deleted, Label is left without a default unless DefaultFormulaIds sets one.
        foreach (var kind in resultingDefaults.Where(kvp => !resultingDefinitions.ContainsKey(kvp.Value)).Select(kvp => kvp.Key).ToList())
            resultingDefaults.Remove(kind);
        foreach (var change in (changes.DefaultFormulaIds ?? new Dictionary<TimingFormulaKind, Guid>()).Select(kvp => (Kind: kvp.Key, NewId: kvp.Value)))
        {
            // Guid.Empty clears the kind's default; any other id becomes the default, and it is
            // not checked against resultingDefinitions.
            if (change.NewId == Guid.Empty)
                resultingDefaults.Remove(change.Kind);
            else
                resultingDefaults[change.Kind] = change.NewId;
        }

        // Created and updated formulas that survive the deletions, each listed once.
        var forcedIds = (changes.CreatedFormulas ?? [])
            .Concat(changes.UpdatedFormulas ?? []).Select(definition => definition.Id)
            .Where(resultingDefinitions.ContainsKey)
            .Distinct()
            .ToList();
        var compiled = new Dictionary<Guid, IRuntimeFormulaNode>();
        foreach (var id in forcedIds)
        {
            var definition = resultingDefinitions[id];
            var predecessor = replacedRuntimeFormulas.TryGetValue(id, out var replaced)
                ? replaced
                : runtimeFormulas.TryGetValue(id, out var retained)
                    ? retained
                    : null;
            // A formula that fails the check gets no runtime entry.
            if (Compile(definition.Formula) is { } compiledFormula)
                compiled[id] = compiledFormula;
        }
        // Carries over the runtime forms of untouched formulas, then adds the new compilations.
        var resultingRuntimeFormulas = runtimeFormulas.Where(kvp => !replacedRuntimeFormulas.ContainsKey(kvp.Key))
                                                      .Concat(compiled)
                                                      .ToDictionary(pair => pair.Key, pair => pair.Value);
        foreach (var modified in changes.UpdatedFormulas ?? [])
        {
            // Every updated id must already be in definitions; an unknown one throws
            // KeyNotFoundException here, before anything is stored.
            var previous = definitions[modified.Id];
            // A changed formula also clears the default for its kind, so a default never refers
            // to a formula whose meaning has changed.
            if (!FormulaNodeEqualityComparer.Instance.Equals(previous.Formula, modified.Formula))
            {
                // Drops even the compilation just made, so a formula whose body changed has no
                // runtime form until ObserveTiming compiles it. A rename alone keeps both the
                // runtime form and the default.
                resultingRuntimeFormulas.Remove(modified.Id);
                compiled.Remove(modified.Id);
                // This runs after DefaultFormulaIds was applied, so it removes even a default that
                // the same change set for this kind.
                resultingDefaults.Remove(previous.Kind);
            }
        }
        // Prunes the runtime forms of deleted definitions.
        foreach (var removed in resultingRuntimeFormulas.Keys.Except(resultingDefinitions.Keys).ToList())
            resultingRuntimeFormulas.Remove(removed);

        // Persisted before the swap, so if this throws the in-memory state is left as it was.
        await dataStore.ApplyTimingFormulaChangesAsync(changes).ConfigureAwait(false);

        // Clears and refills the same dictionary instances, so readers that take the gate see the
        // old or the new state and never a mix.
        using (gate.EnterScope())
        {
            definitions.Clear();
            foreach (var kvp in resultingDefinitions) definitions[kvp.Key] = kvp.Value;
            defaults.Clear();
            foreach (var kvp in resultingDefaults) defaults[kvp.Key] = kvp.Value;
            this.runtimeFormulas.Clear();
            foreach (var kvp in resultingRuntimeFormulas) this.runtimeFormulas[kvp.Key] = kvp.Value;
        }

        // Raised after the gate is released but while the async lock is still held.
        Changed?.Invoke(this, EventArgs.Empty);

        // True whenever the change set lists anything, even an entry with no effect; for example,
        // deleting one unknown id still gives 1 > 0. An empty set still writes to the store and
        // raises Changed.
        return (changes.CreatedFormulas?.Count ?? 0) + (changes.UpdatedFormulas?.Count ?? 0) + (changes.DeletedFormulaIds?.Count ?? 0) + (changes.DefaultFormulaIds?.Count ?? 0) > 0;
    }

    async Task InitializeAsync()
    {
        List<TimingFormulaDefinition> resultingDefinitions = [];
        Dictionary<TimingFormulaKind, Guid> resultingDefaults = [];
        await foreach (var (id, kind, name, formula) in dataStore.GetTimingFormulasAsync().ConfigureAwait(false))
        {
            resultingDefinitions.Add(new TimingFormulaDefinition(id, kind, name, formula));
            // Each stored formula becomes its kind's default in turn, so the last one read for a
            // kind wins.
            resultingDefaults[kind] = id;
        }
        // The defaults stored for the workspace win over that.
        foreach (var (kind, key) in new[] { (TimingFormulaKind.Readout, WorkspaceMetadatumKey.DefaultTimingReadoutId), (TimingFormulaKind.Label, WorkspaceMetadatumKey.DefaultTimingLabelId) })
            if (await dataStore.TryGetWorkspaceGuidMetadatum(key).ConfigureAwait(false) is { } storedDefault && resultingDefinitions.Any(definition => definition.Id == storedDefault))
                resultingDefaults[kind] = storedDefault;

        // Formulas that fail the check are kept as definitions without a runtime form.
        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            foreach (var definition in resultingDefinitions)
            {
                definitions[definition.Id] = definition;
                if (Compile(definition.Formula) is { } runtimeFormula)
                    runtimeFormulas[definition.Id] = runtimeFormula;
            }
            foreach (var kvp in resultingDefaults)
                defaults[kvp.Key] = kvp.Value;
        }
    }

    async Task ProcessDynamoCoreEntityDeletedQueueAsync()
    {
        // Returns false only once the queue is completed and empty, so every deletion queued
        // before TerminateAsync is handled.
        while (await dynamoCoreEntityDeletedQueue.OutputAvailableAsync().ConfigureAwait(false))
        {
            var dynamoEntity = await dynamoCoreEntityDeletedQueue.DequeueAsync().ConfigureAwait(false);
            bool hadFormulaChanges = false;
            using (await applyLock.LockAsync().ConfigureAwait(false))
            {
                // Every formula that refers to the deleted entity refers to no entity instead, and
                // is stored that way.
                foreach (var (id, runtimeFormula) in runtimeFormulas.ToList())
                {
                    // A false result means the formula does not refer to the deleted entity.
                    if (!runtimeFormula.TryReplaceEntity(dynamoEntity, lifetimeScope, out var replaced))
                        continue;
                    hadFormulaChanges = true;
                    // Keeps the kind and name, and stores the rewritten runtime form converted
                    // back into a formula node.
                    var definition = new TimingFormulaDefinition(id, definitions[id].Kind, definitions[id].Name, runtimeFormulaTranscoder.Dematerialize(replaced));
                    // Bypasses ApplyUnderLockAsync, so the kind's default is kept even though the
                    // body changed. Each affected formula is written on its own, before the maps
                    // change.
                    await dataStore.ApplyTimingFormulaChangesAsync(new(null, [definition], null, null)).ConfigureAwait(false);
                    using (gate.EnterScope())
                    {
                        definitions[id] = definition;
                        runtimeFormulas[id] = replaced;
                    }
                }
            }
            // Raised once per deleted entity, after the lock is released, and only if some formula
            // changed.
            if (hadFormulaChanges)
                Changed?.Invoke(this, EventArgs.Empty);
        }
        dynamoCoreEntityDeletedQueueTerminated.Set();
    }

    /// <summary>
    /// Dispose only unsubscribes, so the deletion loop ends only through this method.
    /// </summary>
    public async ValueTask TerminateAsync()
    {
        dynamoCoreEntityDeletedQueue.CompleteAdding();
        await dynamoCoreEntityDeletedQueueTerminated.WaitAsync().ConfigureAwait(false);
    }

    public (IReadOnlyList<TimingFormulaDefinition> Formulas, IReadOnlyDictionary<TimingFormulaKind, Guid> WiredFormulaIds) GetSnapshot()
    {
        using (gate.EnterScope())
            return ([.. definitions.Values], new Dictionary<TimingFormulaKind, Guid>(defaults));
    }

    /// <summary>
    /// The live value of the kind's default formula for what the person times: evaluated for the
    /// work item of the time slice the person is timing, following a switch of timing (null while
    /// the person times nothing or the kind has no default).
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IObservableExpression<object?> ObserveTiming(Guid personId, TimingFormulaKind kind)
    {
        IRuntimeFormulaNode? runtimeFormula;
        // Uses the cached runtime form, or compiles the definition on demand without caching it.
        // The result is null when the kind has no default or the definition fails the check.
        using (gate.EnterScope())
            runtimeFormula = defaults.TryGetValue(kind, out var id) ? runtimeFormulas.GetValueOrDefault(id) ?? (definitions.TryGetValue(id, out var definition) ? Compile(definition.Formula) : null) : null;
        // Builds person => person.TimedSlice == null ? null :
        // formula(person.TimedSlice.Assignment.WorkItem). The cast requires the observed entity to
        // be an IDynamoPerson.
        var person = Expression.Parameter(typeof(IDynamoEntity), "person");
        var timedSlice = Expression.Property(Expression.Convert(person, typeof(IDynamoPerson)), nameof(IDynamoPerson.TimedSlice));
        var workItem = Expression.Convert(Expression.Property(Expression.Property(timedSlice, nameof(IDynamoTimeSlice.Assignment)), nameof(IDynamoAssignment.WorkItem)), typeof(IDynamoEntity));
        Expression value = runtimeFormula is null
            ? Expression.Constant(null, typeof(object))
            : Expression.Condition(Expression.Equal(timedSlice, Expression.Constant(null, typeof(IDynamoTimeSlice))), Expression.Constant(null, typeof(object)), Expression.Invoke(runtimeFormula.BuildExpression(new FormulaExpressionBuildingOptions()), workItem));
        // The caller owns and disposes the returned observation.
        return lifetimeScope.Resolve<IExpressionObserver>().Observe(Expression.Lambda<Func<IDynamoEntity, object?>>(value, person), dynamoCore.TryGetPerson(personId));
    }

    /// <summary>
    /// The runtime formula of a stored one, or null when it does not check against the workspace's
    /// traits.
    /// </summary>
    IRuntimeFormulaNode? Compile(IFormulaNode formula) =>
        formulaChecker.Check(formula, new FolioFormulaCheckingContext(dynamoCore)).IsValid ? runtimeFormulaTranscoder.Materialize(formula) : null;

    /// <summary>
    /// Only enqueues, so whoever raises the event never waits on the async lock or the data store.
    /// </summary>
    void DynamoCoreEntityDeleted(object? sender, DynamoCoreEntityEventArgs e) =>
        dynamoCoreEntityDeletedQueue.TryEnqueue(e.Entity);

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
            dynamoCore.EntityDeleted -= DynamoCoreEntityDeleted;
        return true;
    }
}
