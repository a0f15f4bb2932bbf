/*
 * Keeps the live set of views behind Views, reads user views from the data store at startup, and
 * routes each change to a view through formula checks, the store and then the in-memory view. Most
 * public methods find the target in a copy of _views, return false with a log entry when a
 * precondition or check fails, then take a reader lock and hand the work to ApplyViewChangesAsync
 * or to the view. Only TerminateAsync takes the writer side of that lock, so it waits for
 * operations already running. InitializeAsync starts two queue processors fed by scope and
 * trait-subject change events, and TerminateAsync stops them first.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Channels;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;
using IMemberCheckableView = Tachyon.Services.Folios.Views.IFolioView;
using IUserView = Tachyon.Services.Folios.Views.IFolioView;
using UserView = Tachyon.Services.Folios.Views.FolioView;

namespace Tachyon.Services.Folios.Views;


public partial class FolioViewManager
    : SyncDisposable, IActiveAssignments, IViewManager
{
    /// <summary>
    /// Builds the manager with no view yet; InitializeAsync reads them from the store. Every field
    /// the background work reads is assigned before InitializeAsync starts on the last line.
    /// </summary>
    internal FolioViewManager(ILifetimeScope lifetimeScope, IDataStore dataStore, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, IExpressionObserver expressionObserver, IRuntimeFormulaTranscoder runtimeFormulaTranscoder, DateOnly? systemDateApiOverride = null)
    {
        _lifetimeScope = lifetimeScope;
        _dataStore = dataStore;
        _dynamoCore = dynamoCore;
        _formulaChecker = formulaChecker;
        _expressionObserver = expressionObserver;
        _runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        _systemDateApiOverride = systemDateApiOverride;
        // The collection observer and the logger come from the lifetime scope, while every other
        // service arrives as an argument.
        _collectionObserver = lifetimeScope.Resolve<ICollectionObserver>();
        _log = new(lifetimeScope.Resolve<ILogger<FolioViewManager>>());
        _people = dynamoCore.QueryEntities(new BuiltInEntityScope(BuiltInType.Person));
        _peopleEntitiesQuery = _people.ObserveQuery(expressionObserver);
        // _peopleQuery and _unsynchronizedPeopleQuery are assigned the same instance, the observed
        // Person entities cast to IDynamoPerson; that instance is what each created view receives
        // through PeopleQuery.
        _peopleQuery = _unsynchronizedPeopleQuery = _peopleEntitiesQuery.ObserveCast<IDynamoPerson>();
        // Only traits whose data type is ListValue are kept. Each kept trait then yields one trait
        // entity scope and one trait subject keyed by its id, so adding a list-value trait adds
        // one of each.
        _listValueTraits = dynamoCore.QueryEntities(new BuiltInEntityScope(BuiltInType.Trait), trait => ((IDynamoTrait)trait).DataType == DataType.ListValue);
        _listValueTraitsEntitiesQuery = _listValueTraits.ObserveQuery(expressionObserver);
        _listValueTraitsQuery = _listValueTraitsEntitiesQuery.ObserveCast<IDynamoTrait>();
        _listValueTraitsScopes = _listValueTraitsQuery.ObserveSelect(trait => (IEntityScope)new TraitEntityScope(trait.Id));
        _listValueTraitsTraitSubjects = _listValueTraitsQuery.ObserveSelect(trait => (ITraitSubject)new TraitTraitSubject(trait.Id));
        // One scope and one trait subject per BuiltInType value, fixed at construction, so their
        // count equals the number of enum values.
        _builtInScopes = new ObservableCollection<IEntityScope>(Enum.GetValues<BuiltInType>().Select(builtInType => (IEntityScope)new BuiltInEntityScope(builtInType))).ToObservableCollectionQuery(expressionObserver);
        _builtInTraitSubjects = new ObservableCollection<ITraitSubject>(Enum.GetValues<BuiltInType>().Select(builtInType => (ITraitSubject)new BuiltInTraitSubject(builtInType))).ToObservableCollectionQuery(expressionObserver);
        // _allEntityScopes and _allTraitSubjects are the very same query instances as the
        // list-value trait projections, so they hold no built-in scope or subject; TerminateAsync
        // disposes them through those other fields.
        _allEntityScopes = _listValueTraitsScopes;
        _allTraitSubjects = _listValueTraitsTraitSubjects;
        _views = [];
        // SortInPlace runs on the empty collection, before InitializeAsync can add any view.
        _views.SortInPlace(ViewOrderer.Name);
        // Views and _readOnlyViews are one read-only wrapper over _views, so callers see additions
        // and removals as they happen but cannot change the collection.
        Views = _readOnlyViews = new(_views);
        // This task completes once the views in the store are read and initialized.
        Initialization = InitializeAsync();
    }

    readonly IObservableCollectionQuery<IEntityScope> _allEntityScopes;
    readonly IObservableCollectionQuery<ITraitSubject> _allTraitSubjects;
    readonly IObservableCollectionQuery<IEntityScope> _builtInScopes;
    readonly IObservableCollectionQuery<ITraitSubject> _builtInTraitSubjects;
    readonly ICollectionObserver _collectionObserver;
    /// <summary>
    /// Handed to every view this manager creates. Most work here takes the reader side, which many
    /// callers can hold at once.
    /// </summary>
    readonly AsyncReaderWriterLock _collectionSynchronizationReaderWriterLock = new();
    readonly IDataStore _dataStore;
    readonly IDynamoCore _dynamoCore;
    /// <summary>
    /// Handlers attached in InitializeAsync only enqueue into this queue; the processor started
    /// there drains it.
    /// </summary>
    readonly AsyncProducerConsumerQueue<object> _entityScopesCollectionChangeQueue = new();
    /// <summary>
    /// TerminateAsync sets this event, which ends the processor of the queue.
    /// </summary>
    readonly AsyncManualResetEvent _entityScopesCollectionChangeQueueTerminated = new();
    readonly IExpressionObserver _expressionObserver;
    readonly IFormulaChecker _formulaChecker;
    readonly ILifetimeScope _lifetimeScope;
    readonly IDynamoEntityQuery _listValueTraits;
    readonly IObservableCollectionQuery<IDynamoEntity> _listValueTraitsEntitiesQuery;
    readonly IObservableCollectionQuery<IDynamoTrait> _listValueTraitsQuery;
    readonly IObservableCollectionQuery<IEntityScope> _listValueTraitsScopes;
    readonly IObservableCollectionQuery<ITraitSubject> _listValueTraitsTraitSubjects;
    readonly IDynamoEntityQuery _people;
    readonly IObservableCollectionQuery<IDynamoEntity> _peopleEntitiesQuery;
    readonly IObservableCollectionQuery<IDynamoPerson> _peopleQuery;
    readonly IObservableCollectionQuery<IDynamoPerson> _unsynchronizedPeopleQuery;
    readonly IRuntimeFormulaTranscoder _runtimeFormulaTranscoder;
    /// <summary>
    /// For each perspective person id, the writable perspectives dictionary and a read-only view of
    /// it; only the read-only view is handed out.
    /// </summary>
    readonly Dictionary<Guid, (ObservableConcurrentDictionary<IEntityScope, IFolioViewPerspective> perspectivesByScope, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> perspectivesByScopeView)> _selectionPerspectivesByPerson = [];
    /// <summary>
    /// Guards _selectionPerspectivesByPerson and is held only for the lookup, never across an
    /// await.
    /// </summary>
    readonly Lock _selectionPerspectivesGate = new();
    readonly Dictionary<IView, NotifyCollectionChangedEventHandler> _selectionViewPerspectivesHandlers = [];
    /// <summary>
    /// Counterpart of the entity-scopes queue for trait subjects, with its own termination event
    /// that TerminateAsync sets.
    /// </summary>
    readonly AsyncProducerConsumerQueue<object> _traitSubjectsCollectionChangeQueue = new();
    readonly AsyncManualResetEvent _traitSubjectsCollectionChangeQueueTerminated = new();
    readonly ObservableRangeCollection<IView> _views;
    readonly ReadOnlyObservableCollection<IView> _readOnlyViews;

    /// <summary>
    /// Faults with InvalidOperationException when any view fails to initialize.
    /// </summary>
    public Task Initialization { get; }

    public ReadOnlyObservableCollection<IView> Views { get; }

    /// <summary>
    /// Applies the changes to their view, in the store and then in memory, and returns false when
    /// the view is not there or a check rejects them; nothing is written then.
    /// </summary>
    public async Task<bool> ApplyViewChangesAsync(ViewChanges changes)
    {
        _log.ApplyViewChangesStarting(changes.ViewId);
        IMemberCheckableView? target;
        // The reader lock covers only the search; the column checks that follow run without it.
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            target = _views.OfType<IMemberCheckableView>().FirstOrDefault(view => view.Id == changes.ViewId);
        if (target is null)
        {
            _log.ApplyViewChangesRejectedViewIsInvalid(changes.ViewId);
            return false;
        }
        // A column is created only once, and only a column the view has is updated or deleted.
        foreach (var createdColumn in changes.CreatedColumns ?? [])
            if (await target.HasColumnAsync(createdColumn.Id))
            {
                _log.ApplyViewChangesRejectedColumnAlreadyExists(createdColumn.Id, changes.ViewId);
                return false;
            }
        // Updated and deleted ids are checked together: with UpdatedColumns [B] and
        // DeletedColumnIds [C], a view holding B but not C rejects the whole batch before anything
        // is written.
        foreach (var columnId in (changes.UpdatedColumns ?? []).Select(column => column.Id).Concat(changes.DeletedColumnIds ?? []))
            if (!await target.HasColumnAsync(columnId))
            {
                _log.ApplyViewChangesRejectedColumnDoesNotExist(columnId, changes.ViewId);
                return false;
            }
        // The store write and the in-memory change share one reader lock hold, so TerminateAsync's
        // writer lock cannot start between them.
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
        {
            try
            {
                // The store is written before memory, so an exception from the store leaves the
                // in-memory view as it was. The formula map passed is empty.
                await _dataStore.ApplyViewChangesAsync(changes, new Dictionary<Guid, IFormulaNode>());
                // A new entity scope on a view whose Kind is the first case replaces the view
                // through ReplaceUserViewAsync; every other batch, including a scope change on
                // another kind, is applied to the view in place.
                if (changes.EntityScope is not null && target.Kind.IsT0)
                    await ReplaceUserViewAsync(target, changes.EntityScope);
                else
                    await target.ApplyChangesAsync(changes);
                _log.ApplyViewChangesApplied(changes.ViewId);
                return true;
            }
            catch (Exception e)
            {
                _log.ApplyViewChangesApplierException(changes.ViewId, e);
                // Exceptions are rethrown after logging, so callers get them instead of false; by
                // then the store may already hold the changes.
                throw;
            }
        }
    }

    /// <summary>
    /// Adds a column after checking its display formula against the target view.
    /// </summary>
    public async Task<bool> CreateColumnAsync(Guid viewId, Guid id, string name, IFormulaNode display)
    {
        _log.CreateColumnStarting(viewId, id, name);
        // The lookup reads a copy of _views taken without the lock; ApplyViewChangesAsync looks
        // the view up again under the lock.
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.CreateColumnRejectedPrecondition(viewId, id, name, reason);
            return false;
        }
        // Only errors reject here. ApplyViewChangesAsync then checks the columns of the batch
        // against the view.
        var formulaCheckingResults = await Task.WhenAll(targets.Select(view => view.IsFormulaValidAsync(display)));
        // One false from any matching view is enough to reject the column.
        if (formulaCheckingResults.Any(_ => !_))
        {
            _log.CreateColumnRejectedFormulaCheckingBlocking(viewId, id, name);
            return false;
        }
        _log.CreateColumnRecordingChanges(viewId, id, name);
        // The reader lock is held across ApplyViewChangesAsync, which takes the reader side again
        // for its own steps.
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = Changes(viewId, createdColumns: [new ViewColumnDefinition(id, name, display)]);
        var result = await ApplyViewChangesAsync(changes);
        // Any false from ApplyViewChangesAsync, such as a column id the view already has, is
        // logged under this persistence-error entry.
        if (!result)
            _log.CreateColumnRejectedPersistenceError(viewId, id, name);
        return result;
    }

    /// <summary>
    /// Creating a view checks its predicate and visibility against its parameters and the graph's
    /// traits; either one reporting an error rejects the view, as does an id a view already has.
    /// </summary>
    public async Task<bool> CreateUserViewAsync(Guid id, IEntityScope? entityScope, string name, IFormulaNode predicate, IFormulaNode visibility, IReadOnlyDictionary<Guid, (string Name, DataType DataType, Guid? TraitId)>? parameters)
    {
        _log.CreateUserViewStarting(id, entityScope, name);
        var snapshots = _views.ToList();
        // Unlike the other methods, the id must not name an existing view; a null scope is
        // rejected by the same check.
        if (entityScope is null || snapshots.Any(view => view.Id == id))
        {
            var reason = $"View {id} exists already or has no entity scope";
            _log.CreateUserViewRejectedPrecondition(id, entityScope, name, reason);
            return false;
        }
        // A null parameter map becomes empty, so the checking context below then resolves every
        // parameter id to null.
        parameters ??= new Dictionary<Guid, (string Name, DataType DataType, Guid? TraitId)>();
        // The context answers a parameter's data type from this map, null for an unknown id, and
        // reads traits through the Dynamo core.
        var checkingContext = new FolioView.CheckingContext(parameterId => parameters.TryGetValue(parameterId, out var parameter) ? parameter.DataType : null, _dynamoCore);
        // Null formulas are skipped, so they never reject. The check goes straight to the formula
        // checker rather than to IsFormulaValidAsync, since no view exists yet to run it.
        var formulaCheckingResults = new[] { predicate, visibility }.Where(formula => formula is not null).Select(formula => _formulaChecker.Check(formula, checkingContext).IsValid);
        if (formulaCheckingResults.Any(_ => !_))
        {
            _log.CreateUserViewRejectedFormulaCheckingBlocking(id, entityScope, name);
            return false;
        }
        _log.CreateUserViewRecordingChanges(id, entityScope, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // CreateInStore marks this view as new, unlike the views InitializeAsync rebuilds from the
        // store; a null formula is passed on as null rather than materialized.
        var view = CreateView(new UserViewOptions
        {
            Id = id,
            EntityScope = entityScope,
            Name = name,
            Predicate = predicate is null ? null! : _runtimeFormulaTranscoder.Materialize(predicate),
            Visibility = visibility is null ? null! : _runtimeFormulaTranscoder.Materialize(visibility),
            Parameters = parameters,
            CreateInStore = true,
            CollectionSynchronizationReaderWriterLock = _collectionSynchronizationReaderWriterLock,
            PeopleQuery = _peopleQuery
        });
        // Any exception from the new view's initialization is caught in InitializeSystemViewAsync
        // and comes back here as false.
        var result = await InitializeSystemViewAsync(view);
        if (!result)
            _log.CreateUserViewRejectedPersistenceError(id, entityScope, name);
        return result;
    }

    /// <summary>
    /// Parameter creation runs no formula check of its own.
    /// </summary>
    public async Task<bool> CreateUserViewParameterAsync(Guid viewId, Guid id, string name, DataType dataType, Guid? traitId)
    {
        _log.CreateUserViewParameterStarting(viewId, id, name, dataType, traitId);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.CreateUserViewParameterRejectedPrecondition(viewId, id, name, dataType, traitId, reason);
            return false;
        }
        _log.CreateUserViewParameterRecordingChanges(viewId, id, name, dataType, traitId);
        // Parameter ids are not checked for duplicates here, and the checks in
        // ApplyViewChangesAsync cover columns only.
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = Changes(viewId, createdParameters: [new ViewParameterDefinition(id, name, dataType, traitId)]);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.CreateUserViewParameterRejectedPersistenceError(viewId, id, name, dataType, traitId);
        return result;
    }

    /// <summary>
    /// Deletes a column from its view; no formula names a column, so nothing else is checked.
    /// </summary>
    public async Task<bool> DeleteColumnAsync(Guid viewId, Guid id)
    {
        _log.DeleteColumnStarting(viewId, id);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.DeleteColumnRejectedPrecondition(viewId, id, reason);
            return false;
        }
        _log.DeleteColumnRecordingChanges(viewId, id);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // ApplyViewChangesAsync rejects the batch when the view has no column with this id.
        var changes = Changes(viewId, deletedColumnIds: [id]);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.DeleteColumnRejectedPersistenceError(viewId, id);
        return result;
    }

    /// <summary>
    /// Deletes a user view with its columns, parameters and perspectives, in the store and in
    /// memory; no formula names a view, so nothing else is checked.
    /// </summary>
    public async Task<bool> DeleteUserViewAsync(Guid id)
    {
        _log.DeleteUserViewStarting(id);
        List<UserView> targets;
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            targets = _views.Where(_ => _.Id == id && _.Kind.IsT0).OfType<UserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {id} does not exist or is not a Folio user view";
            _log.DeleteUserViewRejectedPrecondition(id, reason);
            return false;
        }
        _log.DeleteUserViewRecordingChanges(id);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var result = true;
        try
        {
            // The steps run as store, collection, terminate, dispose, and an exception skips the
            // rest and returns false: a store failure leaves the view in place, while a later
            // failure leaves it already removed from Views.
            await _dataStore.DeleteViewsAsync([id]);
            // _views is changed under _viewsGate, because the surrounding reader lock does not
            // keep out other readers.
            using (_viewsGate.EnterScope())
                _views.Remove(targets[0]);
            await targets[0].TerminateAsync();
            targets[0].Dispose();
        }
        catch (Exception e)
        {
            // The exception is logged under the ApplyViewChanges entry, keyed by the view id.
            _log.ApplyViewChangesApplierException(id, e);
            result = false;
        }
        if (!result)
            _log.DeleteUserViewRejectedPersistenceError(id);
        return result;
    }

    /// <summary>
    /// Deleting a parameter also deletes every column of its view whose display uses it; a predicate
    /// or visibility that uses it blocks the deletion.
    /// </summary>
    public async Task<bool> DeleteParameterAsync(Guid viewId, Guid id)
    {
        _log.DeleteParameterStarting(viewId, id);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.DeleteParameterRejectedPrecondition(viewId, id, reason);
            return false;
        }
        // A formula counts as using the parameter when TryReplaceParameter succeeds for its id; a
        // null formula never does.
        bool Uses(IRuntimeFormulaNode? formula) => formula?.TryReplaceParameter(id, _lifetimeScope, out _) is true;
        // Only the first matching view's predicate and visibility are checked. The sequence is
        // lazy, so Any stops at the first formula that uses the parameter.
        var formulaCheckingResults = new[] { targets[0].RuntimePredicate, targets[0].RuntimeVisibility }.Select(Uses);
        if (formulaCheckingResults.Any(_ => _))
        {
            _log.DeleteParameterRejectedFormulaCheckingBlocking(viewId, id);
            return false;
        }
        _log.DeleteParameterRecordingChanges(viewId, id);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // Example: a parameter used by the display of column C1 but not by C2 yields one batch
        // deleting the parameter and C1, so both go in the same write.
        var columnsToDelete = targets[0].RuntimeColumns.Values.OfType<IFolioViewColumn>().Where(column => Uses(column.RuntimeDisplay)).Select(column => column.Id).ToList();
        _log.DeleteParameterDeletingViews(viewId, id, columnsToDelete);
        var changes = Changes(viewId, deletedParameterIds: [id], deletedColumnIds: columnsToDelete);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.DeleteParameterRejectedPersistenceError(viewId, id);
        return result;
    }

    /// <summary>
    /// Returns the live read-only dictionary for this person, so later changes to that person's
    /// perspectives show through it. A person id with no entry makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public async Task<IReadOnlyDictionary<IEntityScope, IFolioViewPerspective>> GetSelectionPerspectivesAsync(Guid perspectivePersonId)
    {
        using var _ = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        using (_selectionPerspectivesGate.EnterScope())
            return _selectionPerspectivesByPerson[perspectivePersonId].perspectivesByScopeView;
    }

    /// <summary>
    /// Finds the people assigned to workItemId. When personId is among them, personId is returned, otherwise the first match. An
    /// empty result gives (false, null, []).
    /// </summary>
    public async ValueTask<(bool, Guid?, IReadOnlyList<Guid>)> FindAsync(Guid personId, Guid workItemId)
    {
        IReadOnlyList<Guid> implicatingPeople;
        // The scan runs inside both the reader lock and the Dynamo core's Read call; a person
        // counts when GetAssignmentIds returns at least one id for the work item.
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            implicatingPeople = _dynamoCore.Read(() => _people.Where(_ => _dynamoCore.GetAssignmentIds(_.Id, workItemId).Count > 0).Cast<IDynamoPerson>().Select(_ => _.Id).ToList());
        // Example: with assigned people [A, B], personId B gives (true, B, [A, B]) and personId C
        // gives (true, A, [A, B]), A being first in the order the people query yields.
        return implicatingPeople.Count == 0 ? (false, null, []) : implicatingPeople.Contains(personId) ? (true, personId, implicatingPeople) : (true, implicatingPeople.First(), implicatingPeople);
    }

    /// <summary>
    /// The caller owns the returned query and must dispose it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public async ValueTask<IObservableCollectionQuery<IViewPerspective>> GetViewPerspectivesAsync(Guid personId)
    {
        // The query is built over _views itself, so it follows views added or removed after the
        // lock is released, and it keeps only perspectives whose person is personId.
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            return _views.ToObservableCollectionQuery(_expressionObserver).SelectMany(view => view.ViewPerspectives).Where(perspective => perspective.PerspectivePersonId == personId).RefDispose();
    }

    /// <summary>
    /// Both queue processors are started before any event is queued, so the initial Reset and later
    /// collection events are always consumed. The user views are read from the store first.
    /// </summary>
    async Task InitializeAsync()
    {
        // Both processors start before any handler is attached below, and their tasks are what
        // TerminateAsync awaits.
        _queueEntityScopesCollectionChangeQueueTask = ProcessEntityScopesCollectionChangeQueueAsync();
        _queueTraitSubjectsCollectionChangeQueueTask = ProcessTraitSubjectsCollectionChangeQueueAsync();
        // Views from the store are created with only their id and scope, without CreateInStore or
        // formulas; their Initialization tasks are awaited further down.
        await foreach (var (id, entityScope) in _dataStore.GetUserViewsAsync())
            CreateView(new UserViewOptions { Id = id, EntityScope = entityScope, CollectionSynchronizationReaderWriterLock = _collectionSynchronizationReaderWriterLock, PeopleQuery = _peopleQuery });
        List<Task> initializationTasks;
        IDisposable d;
        IReadOnlyList<bool> initializedViewSucceededResults;
        IReadOnlyList<IView> snapshot;
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
        {
            // snapshot is _views itself, not a copy, so the enumeration after the lock is released
            // reads the collection as it is then.
            snapshot = _views;
            initializationTasks = [.. from view in snapshot
                                    select view.Initialization];
            // People and list-value trait entities are mapped to their scopes and de-duplicated
            // into a concurrent set, which d keeps alive until the finally block below.
            d = _peopleEntitiesQuery.Concat(_listValueTraitsEntitiesQuery).Select(_ => FolioViewEntryValue.ScopeOf(_)).Distinct().ToObservableConcurrentSet(out var collection);
            // Handlers on one event run in the order they were attached, so on a change to
            // _allEntityScopes the built-in scopes are reset before the change itself is queued.
            _builtInScopes.CollectionChanged += (o, e) => _entityScopesCollectionChangeQueue.Enqueue(e.Clone());
            _allEntityScopes.CollectionChanged += _builtInScopes.ResetCollection;
            // Clones of events other than Add are marked to dispose their new items.
            _allEntityScopes.CollectionChanged += (o, e) => _entityScopesCollectionChangeQueue.Enqueue(e.Clone(disposeNewItems: e.Action is not NotifyCollectionChangedAction.Add));
            // A Reset is queued by hand because attaching a handler raises no event for items
            // already present.
            _entityScopesCollectionChangeQueue.Enqueue(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _builtInTraitSubjects.CollectionChanged += (o, e) => _traitSubjectsCollectionChangeQueue.Enqueue(e.Clone());
            // Trait subjects mirror the scope wiring, except that a change to _allTraitSubjects
            // only resets the built-in subjects; no handler here queues that change itself.
            _allTraitSubjects.CollectionChanged += _builtInTraitSubjects.ResetCollection;
            _traitSubjectsCollectionChangeQueue.Enqueue(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // The initial Resets are waited for last, so the system views they make are in.
            initializationTasks = [.. initializationTasks, _entityScopesInitialized.Task, _traitSubjectsInitialized.Task];
        }
        try
        {
            // A failing view is caught in InitializeSystemViewAsync and becomes false, so one
            // failure does not stop the others.
            initializedViewSucceededResults = await Task.WhenAll(snapshot.Select(InitializeSystemViewAsync));
        }
        finally
        {
            // This runs even when view initialization throws, so the scope set is disposed once
            // the initial Resets are consumed.
            await Task.WhenAll(initializationTasks);
            d.Dispose();
        }
        // The throw comes after the finally, so both queues have consumed their initial Resets
        // even when a view failed.
        if (initializedViewSucceededResults.Any(_ => _ is false))
            throw new InvalidOperationException("One or more system views failed to initialize");
    }

    /// <summary>
    /// Awaits an initialization already under way and turns its outcome into a bool, logging
    /// success or the exception with the view's type and id.
    /// </summary>
    async Task<bool> InitializeSystemViewAsync(IView view)
    {
        try
        {
            await view.Initialization;
            _log.SystemViewInitialized(view.GetType().FullName!, view.Id);
            return true;
        }
        catch (Exception e)
        {
            _log.SystemViewInitializationFailed(view.GetType().FullName!, view.Id, e);
            return false;
        }
    }

    /// <summary>
    /// Column order is kept per perspective person and applied by the view itself, not through
    /// ApplyViewChangesAsync, so no column-existence check runs here.
    /// </summary>
    public async Task<bool> MoveColumnAsync(Guid viewId, Guid perspectivePersonId, Guid columnId, int order)
    {
        _log.MoveColumnStarting(viewId, perspectivePersonId, columnId, order);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.MoveColumnRejectedPrecondition(viewId, perspectivePersonId, columnId, order, reason);
            return false;
        }
        _log.MoveColumnRecordingChanges(viewId, perspectivePersonId, columnId, order);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var result = await targets[0].MoveColumnAsync(perspectivePersonId, columnId, order);
        if (!result)
            _log.MoveColumnRejectedPersistenceError(viewId, perspectivePersonId, columnId, order);
        return result;
    }

    public async Task<IChart> OpenChartAsync(Guid viewId, Guid perspectivePersonId, ChartDefinition definition)
    {
        _log.OpenChartStarting(viewId, perspectivePersonId, definition.Kind);
        using var _ = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // Single throws when no view, or more than one, has this id, rather than returning false
        // like the changing methods.
        var view = _views.Single(_ => _.Id == viewId);
        var result = await view.OpenChartAsync(perspectivePersonId, definition);
        _log.OpenChartResult(viewId, perspectivePersonId, definition.Kind);
        return result;
    }

    public async Task<IViewPerspectivePager> OpenPagerAsync(Guid viewId, Guid perspectivePersonId, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination)
    {
        _log.OpenPagerStarting(viewId, perspectivePersonId, isFirstColumnOnly, pagination.PageSize, pagination.CurrentPage);
        var view_ = _views.Single(view => view.Id == viewId);
        // Only IFolioView instances whose Kind is the second case open their pager under the
        // reader lock; any other view opens it without the lock.
        if (view_ is IFolioView { Kind.IsT1: true } view)
        {
            using var _ = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
            return await view.OpenPagerAsync(perspectivePersonId, isFirstColumnOnly, pagination);
        }
        return await view_.OpenPagerAsync(perspectivePersonId, isFirstColumnOnly, pagination);
    }

    public async Task<bool> SetUserViewParameterValueAsync(Guid viewId, Guid perspectivePersonId, Guid parameterId, IViewEntryValue value)
    {
        _log.SetUserViewParameterValueStarting(viewId, perspectivePersonId, parameterId, value);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.SetUserViewParameterValueRejectedPrecondition(viewId, perspectivePersonId, parameterId, value, reason);
            return false;
        }
        _log.SetUserViewParameterValueRecordingChanges(viewId, perspectivePersonId, parameterId, value);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // The view sets the value for this person's perspective; this method checks nothing about
        // the parameter or the value.
        var result = await targets[0].SetParameterValueAsync(perspectivePersonId, parameterId, value);
        if (!result)
            _log.SetUserViewParameterValueRejectedPersistenceError(viewId, perspectivePersonId, parameterId, value);
        return result;
    }

    public async Task<bool> SetViewAlertingByDefaultAsync(Guid viewId, bool isAlertingByDefault)
    {
        _log.SetViewAlertingByDefaultStarting(viewId, isAlertingByDefault);
        // Unlike the other methods, the lookup enumerates _views directly rather than a copied
        // list.
        var targets = _views.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.SetViewAlertingByDefaultRejectedPrecondition(viewId, isAlertingByDefault, reason);
            return false;
        }
        _log.SetViewAlertingByDefaultRecordingChanges(viewId, isAlertingByDefault);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = Changes(viewId, isAlertingByDefault: isAlertingByDefault);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.SetViewAlertingByDefaultRejectedPersistenceError(viewId, isAlertingByDefault);
        return result;
    }

    /// <summary>
    /// The termination events are set first so the queue processors finish. The writer lock then
    /// waits for every reader to leave before the views are terminated.
    /// </summary>
    public async ValueTask TerminateAsync()
    {
        _log.TerminatingStarting(managerType: GetType().FullName!);
        _entityScopesCollectionChangeQueueTerminated.Set();
        _traitSubjectsCollectionChangeQueueTerminated.Set();
        // A processor task still null, as when InitializeAsync never reached that point, counts as
        // finished.
        await Task.WhenAll(_queueEntityScopesCollectionChangeQueueTask ?? Task.CompletedTask, _queueTraitSubjectsCollectionChangeQueueTask ?? Task.CompletedTask);
        using (await _collectionSynchronizationReaderWriterLock.WriterLockAsync())
        {
            _log.TerminatingTerminatingViews(managerType: GetType().FullName!, viewCount: _views.Count, viewIds: _views.Select(_ => _.Id).ToArray());
            // Views are terminated in parallel. Failures are logged and not rethrown, so termination
            // always completes.
            try { await Task.WhenAll(_views.ToList().Select(_ => _.TerminateAsync().AsTask())); }
            catch (Exception e) { _log.TerminatingViewTerminationException(viewManagerType: GetType().FullName!, e); }
        }
        // Derived queries are disposed before their sources: the scope and subject projections,
        // then the casts, then the observed queries, then the raw entity queries.
        // _allEntityScopes, _allTraitSubjects and _unsynchronizedPeopleQuery are the same objects
        // as fields in this list.
        foreach (var query in new IDisposable[] { _builtInScopes, _builtInTraitSubjects, _listValueTraitsScopes, _listValueTraitsTraitSubjects, _listValueTraitsQuery, _listValueTraitsEntitiesQuery, _listValueTraits, _peopleQuery, _peopleEntitiesQuery, _people })
            query.Dispose();
        _log.TerminatingCompleted(managerType: GetType().FullName!);
    }

    /// <summary>
    /// The display formula is checked as in CreateColumnAsync; ApplyViewChangesAsync then rejects
    /// the update when the view has no column with this id.
    /// </summary>
    public async Task<bool> UpdateColumnAsync(Guid viewId, Guid id, string name, IFormulaNode display)
    {
        _log.UpdateColumnStarting(viewId, id, name);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.UpdateColumnRejectedPrecondition(viewId, id, name, reason);
            return false;
        }
        var formulaCheckingResults = await Task.WhenAll(targets.Select(view => view.IsFormulaValidAsync(display)));
        if (formulaCheckingResults.Any(_ => !_))
        {
            _log.UpdateColumnRejectedFormulaCheckingBlocking(viewId, id, name);
            return false;
        }
        _log.UpdateColumnRecordingChanges(viewId, id, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = Changes(viewId, updatedColumns: [new ViewColumnDefinition(id, name, display)]);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateColumnRejectedPersistenceError(viewId, id, name);
        return result;
    }

    public async Task<bool> UpdateViewAsync(Guid id, string name, IFormulaNode predicate, IFormulaNode visibility)
    {
        _log.UpdateUserViewStarting(id, name);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == id).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {id} does not exist or is not a Folio user view";
            _log.UpdateUserViewRejectedPrecondition(id, name, reason);
            return false;
        }
        // targets is known to be non-empty here, so Single throws only when two views share the
        // id.
        var target = targets.Single();
        // Like creation, an update checks the predicate and visibility against the view.
        var formulaCheckingResults = await Task.WhenAll(new[] { predicate, visibility }.Where(formula => formula is not null).Select(target.IsFormulaValidAsync));
        if (formulaCheckingResults.Any(_ => !_))
        {
            _log.UpdateUserViewRejectedFormulaCheckingBlocking(id, name);
            return false;
        }
        _log.UpdateUserViewRecordingChanges(id, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // Both formulas are flagged as changed even when one is null and so was skipped by the
        // check above; the null is passed to Changes as it is.
        var changes = Changes(id, name: name, isPredicateChanged: true, predicate: predicate, isVisibilityChanged: true, visibility: visibility);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateUserViewRejectedPersistenceError(id, name);
        return result;
    }

    public async Task<bool> UpdateParameterAsync(Guid viewId, Guid id, string name)
    {
        _log.UpdateParameterStarting(viewId, id, name);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.UpdateParameterRejectedPrecondition(viewId, id, name, reason);
            return false;
        }
        _log.UpdateParameterRecordingChanges(viewId, id, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // Only the name changes, as one entry keyed by the parameter id, and no existence check
        // runs before ApplyViewChangesAsync.
        var changes = Changes(viewId, renamedParameters: new Dictionary<Guid, string> { [id] = name });
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateParameterRejectedPersistenceError(viewId, id, name);
        return result;
    }

    /// <summary>
    /// The ordering formula is checked against the view as a display formula for this person's
    /// perspective. Only errors reject it.
    /// </summary>
    public async Task<bool> UpdateViewPerspectiveOrderingAsync(Guid viewId, Guid perspectivePersonId, IFormulaNode formula, bool descending)
    {
        _log.UpdateViewPerspectiveOrderingStarting(viewId, perspectivePersonId, formula, descending);
        var snapshots = _views.ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.UpdateViewPerspectiveOrderingRejectedPrecondition(viewId, perspectivePersonId, formula, descending, reason);
            return false;
        }
        var formulaCheckingResults = await Task.WhenAll(targets.Select(view => view.IsFormulaValidAsync(formula)));
        if (formulaCheckingResults.Any(_ => !_))
        {
            _log.UpdateViewPerspectiveOrderingRejectedFormulaCheckingBlocking(viewId, perspectivePersonId, formula, descending);
            return false;
        }
        _log.UpdateViewPerspectiveOrderingRecordingChanges(viewId, perspectivePersonId, formula, descending);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // The check ran on every matching view, but only the first one gets the new ordering.
        var result = await targets[0].UpdatePerspectiveOrderingAsync(perspectivePersonId, formula, descending);
        if (!result)
            _log.UpdateViewPerspectiveOrderingRejectedPersistenceError(viewId, perspectivePersonId, formula, descending);
        return result;
    }
}
