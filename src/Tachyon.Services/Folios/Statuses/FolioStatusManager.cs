/*
 * Keeps the stored status definitions in memory with their formulas materialized, keeps one shared
 * status set per person who has statuses open, and tells observers of each change to the status
 * list. The constructor starts InitializeAsync, which starts the single work-queue loop and then
 * loads the stored definitions; every public method but TerminateAsync awaits that first. The
 * dictionaries and the status collection change only under applyLock. Entity deletions and
 * status-list snapshots pass through workQueue, so they are handled one at a time, in the order
 * queued.
 */
using System.Collections.ObjectModel;
using Autofac;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Statuses;

public sealed partial class FolioStatusManager : SyncDisposable, IStatusManager
{
    /// <summary>
    /// An entry is a person's explicit choice for a status; no entry means the status's default
    /// applies (see IsAlerting).
    /// </summary>
    readonly Dictionary<(Guid StatusId, Guid PersonId), bool> alertingChoices = [];
    /// <summary>
    /// Nito's AsyncLock is not reentrant, so code already holding it calls the UnderLock methods
    /// directly, never the public ones.
    /// </summary>
    readonly AsyncLock applyLock = new();
    readonly IDataStore dataStore;
    readonly IDynamoCore dynamoCore;
    readonly IExpressionObserver expressionObserver;
    readonly Dictionary<Guid, FolioStatus> folioStatuses = [];
    readonly IFormulaChecker formulaChecker;
    bool isWorkQueueCompleted;
    readonly ILifetimeScope lifetimeScope;
    /// <summary>
    /// A person enters on first open and is never removed, so stored choices are read once per
    /// person, even after the person's set is released.
    /// </summary>
    readonly HashSet<Guid> peopleWithLoadedAlertingChoices = [];
    /// <summary>
    /// One set per person, shared by every open FolioPersonStatuses for that person and counted
    /// through References.
    /// </summary>
    readonly Dictionary<Guid, FolioPersonStatusSet> personStatusSets = [];
    readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    readonly ObservableCollection<IStatus> statuses = [];
    readonly List<Action<IReadOnlyList<IStatus>>> statusesObservers = [];
    readonly IViewManager viewManager;
    /// <summary>
    /// Holds deleted IDynamoEntity items and IReadOnlyList&lt;IStatus&gt; snapshots; the loop
    /// ignores anything else.
    /// </summary>
    readonly AsyncProducerConsumerQueue<object> workQueue = new();
    readonly AsyncManualResetEvent workQueueTerminated = new();

    readonly ReadOnlyObservableCollection<IStatus> readOnlyStatuses;

    public FolioStatusManager(IDataStore dataStore, IDynamoCore dynamoCore, IExpressionObserver expressionObserver, IFormulaChecker formulaChecker, ILifetimeScope lifetimeScope, IRuntimeFormulaTranscoder runtimeFormulaTranscoder, IViewManager viewManager)
    {
        this.dataStore = dataStore;
        this.dynamoCore = dynamoCore;
        this.expressionObserver = expressionObserver;
        this.formulaChecker = formulaChecker;
        this.lifetimeScope = lifetimeScope;
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        this.viewManager = viewManager;
        // Statuses wraps the same collection, so adds and removes made through statuses show in
        // it.
        Statuses = readOnlyStatuses = new(statuses);
        dynamoCore.EntityDeleted += DynamoCoreEntityDeleted;
        // Started here, not awaited: public methods await Initialization instead, so a load
        // failure surfaces on their first call.
        Initialization = InitializeAsync();
    }

    public Task Initialization { get; }
    public ReadOnlyObservableCollection<IStatus> Statuses { get; }

    public partial Task<bool> ApplyStatusChangesAsync(StatusChanges changes);

    private partial Task<bool> ApplyUnderLockAsync(StatusChanges changes, IReadOnlyDictionary<Guid, (IRuntimeFormulaNode? ValueFormula, IRuntimeFormulaNode? VisibilityFormula)> replacedRuntimeFormulas);

    private partial Task InitializeAsync();

    public partial Task<IDisposable> ObserveStatusesAsync(Action<IReadOnlyList<IStatus>> observer);

    public partial Task<IPersonStatuses> OpenPersonStatusesAsync(Guid personId);

    private partial Task ProcessWorkQueueAsync();

    private partial Task ReplaceDeletedEntityUnderApplyLockAsync(IDynamoEntity entity);

    public partial Task<bool> SetPersonStatusAlertingAsync(Guid personId, Guid statusId, bool? isAlerting);

    public partial ValueTask TerminateAsync();

    sealed class StatusesObservation(FolioStatusManager parent, Action<IReadOnlyList<IStatus>> observer) : IDisposable
    {
        public void Dispose()
        {
            parent.statusesObservers.Remove(observer);
        }
    }

    public async partial Task<bool> ApplyStatusChangesAsync(StatusChanges changes)
    {
        ArgumentNullException.ThrowIfNull(changes);
        await Initialization.ConfigureAwait(false);
        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            // Captured before Load replaces them: current runtime formulas of updated statuses
            // already known, so Load can keep an instance equal to its replacement. Unknown ids
            // load as new.
            var replacedRuntimeFormulas = (changes.UpdatedStatuses ?? []).Where(definition => folioStatuses.ContainsKey(definition.Id))
                .ToDictionary(definition => definition.Id, definition => ((IRuntimeFormulaNode?)folioStatuses[definition.Id].RuntimeFormula, (IRuntimeFormulaNode?)folioStatuses[definition.Id].RuntimeVisibility));
            return await ApplyUnderLockAsync(changes, replacedRuntimeFormulas).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stores the changes, then takes them in: statuses deleted, changed (a status whose runtime
    /// formulas are unchanged keeps its people's observations) and created; every person's set follows.
    /// </summary>
    private async partial Task<bool> ApplyUnderLockAsync(StatusChanges changes, IReadOnlyDictionary<Guid, (IRuntimeFormulaNode? ValueFormula, IRuntimeFormulaNode? VisibilityFormula)> replacedRuntimeFormulas)
    {
        // Null collections count as empty; with nothing to do the data store is not touched and
        // false is returned.
        if ((changes.CreatedStatuses?.Count ?? 0) + (changes.UpdatedStatuses?.Count ?? 0) + (changes.DeletedStatusIds?.Count ?? 0) == 0)
            return false;
        // Stored before memory changes, so if the store throws nothing in memory has moved.
        await dataStore.ApplyStatusChangesAsync(changes).ConfigureAwait(false);
        foreach (var id in changes.DeletedStatusIds ?? [])
            if (folioStatuses.Remove(id, out var deleted))
                statuses.Remove(deleted);
        // Updated go before created; Load adds a status it does not know, so an update for an
        // unknown id creates it.
        foreach (var definition in (changes.UpdatedStatuses ?? []).Concat(changes.CreatedStatuses ?? []))
            Load(definition, replacedRuntimeFormulas.TryGetValue(definition.Id, out var replaced) ? replaced : default);
        // Each open person's set is rebuilt from the new statuses with that person's current
        // alerting for each.
        foreach (var set in personStatusSets.Values)
            set.Update(folioStatuses.Values, statusId => IsAlerting(statusId, set.PersonId));
        // A copy taken under the lock is queued, so observers later get the list as it was at this
        // change, in order.
        workQueue.TryEnqueue(statuses.ToList());
        return true;
    }

    private async partial Task InitializeAsync()
    {
        // The loop starts before loading, so entity deletions raised meanwhile are queued; the
        // loop takes applyLock for them, which waits until loading lets go.
        _ = ProcessWorkQueueAsync();
        var definitions = new List<StatusDefinition>();
        await foreach (var definition in dataStore.GetStatusesAsync().ConfigureAwait(false))
            definitions.Add(definition);
        using (await applyLock.LockAsync().ConfigureAwait(false))
            foreach (var definition in definitions)
                Load(definition, default);
    }

    public async partial Task<IDisposable> ObserveStatusesAsync(Action<IReadOnlyList<IStatus>> observer)
    {
        ArgumentNullException.ThrowIfNull(observer);
        await Initialization.ConfigureAwait(false);
        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            statusesObservers.Add(observer);
            // The new observer gets the current list at once, under the lock, before any later
            // change can be applied.
            observer(statuses.ToList());
        }
        return new StatusesObservation(this, observer);
    }

    public async partial Task<IPersonStatuses> OpenPersonStatusesAsync(Guid personId)
    {
        await Initialization.ConfigureAwait(false);
        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            // HashSet.Add is true only the first time, so stored choices load once per person.
            if (peopleWithLoadedAlertingChoices.Add(personId))
                foreach (var (statusId, isAlerting) in await dataStore.GetPersonStatusAlertingAsync(personId).ConfigureAwait(false))
                    alertingChoices[(statusId, personId)] = isAlerting;
            if (!personStatusSets.TryGetValue(personId, out var set))
            {
                // Entity values are labeled through the person's selection perspectives, by id without them.
                IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives = new Dictionary<IEntityScope, IFolioViewPerspective>();
                // A KeyNotFoundException from the view manager is swallowed, so the person still
                // gets a set, with empty selection perspectives.
                try
                {
                    if (viewManager is FolioViewManager folioViewManager)
                        selectionPerspectives = await folioViewManager.GetSelectionPerspectivesAsync(personId).ConfigureAwait(false);
                }
                catch (KeyNotFoundException)
                {
                }
                personStatusSets.Add(personId, set = new FolioPersonStatusSet(personId, dynamoCore, expressionObserver, selectionPerspectives));
                set.Update(folioStatuses.Values, statusId => IsAlerting(statusId, personId));
            }
            // Counts each open; Release takes one off per release and drops the set at zero.
            ++set.References;
            return new FolioPersonStatuses(this, set);
        }
    }

    /// <summary>
    /// Takes deleted entities out of the statuses' formulas, and hands each list of statuses to the
    /// observers, in order.
    /// </summary>
    private async partial Task ProcessWorkQueueAsync()
    {
        // OutputAvailableAsync turns false once adding is completed and the queue is empty, which
        // ends the loop.
        while (await workQueue.OutputAvailableAsync().ConfigureAwait(false))
        {
            switch (await workQueue.DequeueAsync().ConfigureAwait(false))
            {
                case IDynamoEntity entity:
                    // Deletions are handled under applyLock, as they change statuses like any
                    // applied change.
                    using (await applyLock.LockAsync().ConfigureAwait(false))
                        await ReplaceDeletedEntityUnderApplyLockAsync(entity).ConfigureAwait(false);
                    break;
                case IReadOnlyList<IStatus> list:
                    // Observers run outside the lock, so they may call back into the manager;
                    // ToList lets one dispose its observation mid-loop.
                    foreach (var observer in statusesObservers.ToList())
                        observer(list);
                    break;
            }
        }
        workQueueTerminated.Set();
    }

    /// <summary>
    /// A status whose formulas refer to the deleted entity refers to no entity instead, and is stored
    /// that way.
    /// </summary>
    private async partial Task ReplaceDeletedEntityUnderApplyLockAsync(IDynamoEntity entity)
    {
        var updated = new List<StatusDefinition>();
        foreach (var status in folioStatuses.Values)
        {
            var isFormulaReplaced = status.RuntimeFormula.TryReplaceEntity(entity, lifetimeScope, out var formula);
            IRuntimeFormulaNode? visibility = null;
            var isVisibilityReplaced = status.RuntimeVisibility is { } runtimeVisibility && runtimeVisibility.TryReplaceEntity(entity, lifetimeScope, out visibility);
            if (isFormulaReplaced || isVisibilityReplaced)
                updated.Add(new StatusDefinition(status.Id, status.Name, isFormulaReplaced ? runtimeFormulaTranscoder.Dematerialize(formula!) : status.Formula, isVisibilityReplaced ? runtimeFormulaTranscoder.Dematerialize(visibility!) : status.Visibility, status.IsAlertingByDefault));
        }
        if (updated.Count > 0)
            await ApplyUnderLockAsync(new StatusChanges(null, updated, null), new Dictionary<Guid, (IRuntimeFormulaNode?, IRuntimeFormulaNode?)>()).ConfigureAwait(false);
    }

    /// <summary>
    /// Sets whether the status alerts for the person (null: as the status does by default); false
    /// when there is no such status.
    /// </summary>
    public async partial Task<bool> SetPersonStatusAlertingAsync(Guid personId, Guid statusId, bool? isAlerting)
    {
        await Initialization.ConfigureAwait(false);
        using (await applyLock.LockAsync().ConfigureAwait(false))
        {
            // An unknown status leaves the store and the choices untouched.
            if (!folioStatuses.ContainsKey(statusId))
                return false;
            await dataStore.SetPersonStatusAlertingAsync(personId, statusId, isAlerting).ConfigureAwait(false);
            // Null removes the choice, so IsAlerting falls back to the status's default.
            if (isAlerting is { } choice)
                alertingChoices[(statusId, personId)] = choice;
            else
                alertingChoices.Remove((statusId, personId));
            // Only a person with an open set needs the change pushed; others pick it up when they
            // next open.
            if (personStatusSets.TryGetValue(personId, out var set))
                set.SetAlerting(statusId, IsAlerting(statusId, personId));
            return true;
        }
    }

    public async partial ValueTask TerminateAsync()
    {
        if (!isWorkQueueCompleted)
        {
            isWorkQueueCompleted = true;
            workQueue.CompleteAdding();
        }
        await workQueueTerminated.WaitAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Lets go of a person's statuses; the person's set goes with the last of them.
    /// </summary>
    internal void Release(FolioPersonStatusSet set)
    {
        // Lock blocks the calling thread until applyLock is free; Release runs only at zero and
        // when a set was registered for that person.
        using (applyLock.Lock())
            if (--set.References == 0 && personStatusSets.Remove(set.PersonId))
                set.Release();
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
            dynamoCore.EntityDeleted -= DynamoCoreEntityDeleted;
        return true;
    }

    void DynamoCoreEntityDeleted(object? sender, DynamoCoreEntityEventArgs e) =>
        workQueue.TryEnqueue(e.Entity);

    /// <summary>
    /// Whether the status alerts for the person: the person's choice, or the status's default.
    /// </summary>
    bool IsAlerting(Guid statusId, Guid personId) =>
        alertingChoices.TryGetValue((statusId, personId), out var isAlerting) ? isAlerting : folioStatuses[statusId].IsAlertingByDefault;

    /// <summary>
    /// Adds or updates the status of a definition, with its runtime formulas (the replaced ones where
    /// they are equal, so observations of them can stay) and the data type its formula gives.
    /// </summary>
    void Load(StatusDefinition definition, (IRuntimeFormulaNode? ValueFormula, IRuntimeFormulaNode? VisibilityFormula) replaced)
    {
        if (!folioStatuses.TryGetValue(definition.Id, out var status))
        {
            folioStatuses.Add(definition.Id, status = new FolioStatus(definition.Id));
            statuses.Add(status);
        }
        var formula = runtimeFormulaTranscoder.Materialize(definition.Formula);
        var visibility = definition.Visibility is { } visibilityFormula ? runtimeFormulaTranscoder.Materialize(visibilityFormula) : null;
        // The check runs on the stored formula text; an overload data type of None, or no
        // overload, gives null.
        var check = formulaChecker.Check(definition.Formula, new FolioFormulaCheckingContext(dynamoCore));
        // Example: a definition with only its name changed materializes an equal formula, so the
        // previous instance is kept and observations of it stay.
        status.Update(definition, formula.Equals(replaced.ValueFormula) ? replaced.ValueFormula! : formula, visibility is not null && visibility.Equals(replaced.VisibilityFormula) ? replaced.VisibilityFormula! : visibility!, check.Overload?.DataType is { } dataType and not DataType.None ? dataType : null);
    }
}
