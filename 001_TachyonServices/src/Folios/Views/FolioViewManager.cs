using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Channels;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Data.Traits;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Processes;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;


public partial class FolioViewManager
    : SyncDisposable, IActiveAssignments, IViewManager
{
    /// <summary>
    /// Builds the manager with a single built-in view: the user view management view. Every field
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
        _views = [new UserViewManagementView(lifetimeScope, dataStore, dynamoCore, formulaChecker, expressionObserver, runtimeFormulaTranscoder)];
        // The list is kept sorted by name so that Views exposes a stable order to observers.
        _views.SortInPlace(ViewOrderer.Name);
        // Views wraps _views read-only, so later changes to _views reach subscribers through Views
        // without a new collection.
        Views = _readOnlyViews = new(_views);
        // This task completes only after TerminateAsync, because InitializeAsync also waits for
        // the two termination events.
        Initialization = InitializeAsync();
    }

    readonly IObservableCollectionQuery<IEntityScope> _allEntityScopes;
    readonly IObservableCollectionQuery<ITraitSubject> _allTraitSubjects;
    readonly IObservableCollectionQuery<IEntityScope> _builtInScopes;
    readonly IObservableCollectionQuery<ITraitSubject> _builtInTraitSubjects;
    readonly ICollectionObserver _collectionObserver;
    /// <summary>
    /// Both view changes and reads take the reader side of this lock. Only TerminateAsync takes the
    /// writer side, so termination waits until every operation in flight has released it.
    /// </summary>
    readonly AsyncReaderWriterLock _collectionSynchronizationReaderWriterLock = new();
    readonly IDataStore _dataStore;
    readonly IDynamoCore _dynamoCore;
    /// <summary>
    /// Scope collection events are queued here and handled one at a time, off the thread that
    /// raised them.
    /// </summary>
    readonly AsyncProducerConsumerQueue<object> _entityScopesCollectionChangeQueue = new();
    /// <summary>
    /// TerminateAsync sets this event. InitializeAsync waits on it, which keeps Initialization
    /// pending for the life of the manager.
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
    /// Each person has a live per-scope dictionary of selection perspectives and a read-only view
    /// of it. GetSelectionPerspectivesAsync hands out the read-only view.
    /// </summary>
    readonly Dictionary<Guid, (ObservableConcurrentDictionary<IEntityScope, IFolioViewPerspective> perspectivesByScope, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> perspectivesByScopeView)> _selectionPerspectivesByPerson = [];
    /// <summary>
    /// Guards _selectionPerspectivesByPerson, which is a plain Dictionary and not thread-safe.
    /// </summary>
    readonly Lock _selectionPerspectivesGate = new();
    readonly Dictionary<IView, NotifyCollectionChangedEventHandler> _selectionViewPerspectivesHandlers = [];
    readonly AsyncProducerConsumerQueue<object> _traitSubjectsCollectionChangeQueue = new();
    readonly AsyncManualResetEvent _traitSubjectsCollectionChangeQueueTerminated = new();
    readonly ObservableRangeCollection<IView> _views;
    readonly ReadOnlyObservableCollection<IView> _readOnlyViews;

    public Task Initialization { get; }

    public ReadOnlyObservableCollection<IView> Views { get; }

    /// <summary>
    /// Applies a batch of view changes in the order they are listed and returns false when any
    /// check rejects them. A rejection partway through returns at once, so changes earlier in the
    /// batch have already been written.
    /// </summary>
    public async Task<bool> ApplyViewChangesAsync(ViewChanges changes)
    {
        // An empty batch is rejected and nothing is written.
        if (changes.IsEmpty)
        {
            _log.ApplyViewChangesRejectedEmptyChanges();
            return false;
        }
        _log.ApplyViewChangesStarting(changes.Description);
        IReadOnlyList<IView> snapshot;
        // Only the read of _views happens under the reader lock. Targets are worked out
        // afterwards, without holding it.
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            snapshot = _views;
        var ids = changes.Ids();
        // A view is a target when any id in the changes is one the view reports as contained in
        // them. With no targets the batch is logged as applied and true is returned, although
        // nothing is written.
        var targets = snapshot.Where(_ => ids.Intersect(_.IdsContainedInViewChanges()).Any()).ToList();
        if (targets.Count == 0)
        {
            _log.ApplyViewChangesApplied(string.Join("; ", changes.Select(viewChange => viewChange.Description)), changes.Description);
            return true;
        }
        FolioFormulaCheckingContext? formulaCheckingContext = null;
        // Formulas are checked only when the batch holds one of these change kinds. For any other
        // batch formulaCheckingContext stays null, which also turns off every per-change rejection
        // check in the loop below.
        if (changes.Any(viewChange => viewChange is
            CreateColumnViewChange
            or CreateUserViewParameterViewChange
            or DeleteColumnViewChange
            or DeleteUserViewParameterViewChange
            or MoveColumnViewChange
            or UpdateColumnViewChange
            or UpdateUserViewParameterViewChange
            or UpdateViewPerspectiveOrderingViewChange))
        {
            using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            {
                // Data scopes are read in priority order while the reader lock is held, so the
                // user view ids and the scopes come from the same moment.
                var dataScopes = await _dataStore.DataScopesByPriorityAsync();
                formulaCheckingContext = new(_views.OfType<UserView>().Select(view => view.Id), viewFormulas: ids, dataScopes);
            }
            // All target views are checked at the same time. One blocking result anywhere rejects
            // the whole batch before anything is written.
            var formulaCheckingResults = await Task.WhenAll(targets.OfType<IMemberCheckableView>().Select(view => view.CheckMembersAsync(formulaCheckingContext)));
            if (formulaCheckingResults.Any(_ => _.HasBlocking))
            {
                _log.ApplyViewChangesRejectedFormulaCheckingBlocking(changes.Description);
                return false;
            }
        }
        // Holds the id of a user view created earlier in this same batch, and stays Guid.Empty
        // until one is. A CreateUserViewViewChange must therefore come before the column and
        // parameter changes for that view, or they will not advance its next order.
        var guid = Guid.Empty;
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
        {
            try
            {
                // Every store write in the loop happens while both the transient write lock and
                // the guard are held. The early returns dispose both.
                using (await _dataStore.AcquireTransientWriteLockAsync())
                {
                    using var transientWriteGuard = _dataStore.CreateTransientWriteGuard();
                    foreach (var viewChange in changes)
                        switch (viewChange)
                        {
                            case CreateColumnViewChange createColumnViewChange:
                                var createdViewId = createColumnViewChange.ViewId;
                                // Rejects the batch when a classified column for this view is not
                                // reported by the view. HasColumnAsync is waited on synchronously
                                // inside the predicate.
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.ClassifiedViewColumns.TryGetValue(createdViewId, out var createdColumns)
                                    && createdColumns.FirstOrDefault(createdColumn => !_views.OfType<IMemberCheckableView>().FirstOrDefault(view => view.Id == createdViewId)!.HasColumnAsync(createdColumn.Id).Result) is ViewColumnDefinition createdColumn)
                                {
                                    _log.ApplyViewChangesRejectedColumnAlreadyExists(createdColumn.Id, createColumnViewChange.ViewId);
                                    return false;
                                }
                                // The next column order is advanced only for a view created
                                // earlier in this batch. Columns added to an existing view skip
                                // this call.
                                if (createColumnViewChange.ViewId == guid)
                                    await _dataStore.SetUserViewNextColumnOrderAsync(createColumnViewChange.ViewId);
                                await _dataStore.CreateColumnAsync(createColumnViewChange.ViewId, [.. ids], createColumnViewChange.Id, createColumnViewChange.Name, createColumnViewChange.Display, createColumnViewChange.IsIdentity);
                                // When the same batch also creates this user view, its query is
                                // written again after each column, so the query is stored
                                // alongside the columns.
                                if (changes.TryGetCreateUserViewViewChange(createColumnViewChange.ViewId, out var createdUserViewViewChange))
                                    await _dataStore.SetUserViewQueryAsync(createdUserViewViewChange.Id, createdUserViewViewChange.Predicate, createdUserViewViewChange.Visibility);
                                break;
                            case CreateUserViewParameterViewChange createUserViewParameterViewChange:
                                if (createUserViewParameterViewChange.ViewId == guid)
                                    await _dataStore.SetUserViewNextParameterOrderAsync(createUserViewParameterViewChange.ViewId);
                                await _dataStore.CreateUserViewParameterAsync(createUserViewParameterViewChange.ViewId, createUserViewParameterViewChange.Id, createUserViewParameterViewChange.Name, createUserViewParameterViewChange.DataType, createUserViewParameterViewChange.TraitId);
                                break;
                            case CreateUserViewViewChange createUserViewViewChange:
                                // A view id already in ValidatedUserViewIds cannot be created
                                // again.
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.ValidatedUserViewIds.Contains(createUserViewViewChange.Id))
                                {
                                    _log.ApplyViewChangesRejectedViewAlreadyExists(createUserViewViewChange.Id);
                                    return false;
                                }
                                guid = createUserViewViewChange.Id;
                                await _dataStore.CreateUserViewAsync(createUserViewViewChange.Id, createUserViewViewChange.EntityScope, createUserViewViewChange.Name, createUserViewViewChange.Predicate, createUserViewViewChange.Visibility);
                                // Parameters are written before columns, so column formulas can
                                // refer to them. A null Parameters or Columns simply skips that
                                // step. A missing DefaultValues gives an empty id list and a value
                                // of 0.
                                if (createUserViewViewChange.Parameters is not null)
                                    foreach (var pair in createUserViewViewChange.Parameters)
                                        await _dataStore.CreateUserViewParameterAsync(createUserViewViewChange.Id, pair.Key, pair.Value.Name, pair.Value.DataType, parameterDefaultValues: ([.. createUserViewViewChange.DefaultValues?.Select(_ => _.Id) ?? []], createUserViewViewChange.DefaultValues?.Value ?? 0));
                                if (createUserViewViewChange.Columns is not null)
                                    foreach (var pair in createUserViewViewChange.Columns)
                                        await _dataStore.CreateColumnAsync(createUserViewViewChange.Id, [.. ids], pair.Key, pair.Value.Name, pair.Value.Display);
                                // The next view order is advanced for every new view except the
                                // one set as the selection filter view for its own scope in this
                                // batch.
                                if (guid != changes.GetSetSelectionFilterViewViewChange(createUserViewViewChange.EntityScope.Id)?.ViewId)
                                    await _dataStore.SetUserViewNextOrderAsync();
                                break;
                            case DeleteColumnViewChange deleteColumnViewChange:
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.ClassifiedViewColumns.TryGetValue(deleteColumnViewChange.ViewId, out var deletedColumns)
                                    && deletedColumns.FirstOrDefault(deletedColumn => !_views.OfType<IMemberCheckableView>().FirstOrDefault(view => view.Id == deleteColumnViewChange.ViewId)!.HasColumnAsync(deletedColumn.Id).Result) is ViewColumnDefinition deletedColumn)
                                {
                                    _log.ApplyViewChangesRejectedColumnDoesNotExist(deletedColumn.Id, deleteColumnViewChange.ViewId);
                                    return false;
                                }
                                await _dataStore.DeleteColumnAsync(deleteColumnViewChange.ViewId, deleteColumnViewChange.Id);
                                // When the owning user view is also deleted in this batch, its
                                // predicate and visibility are cleared.
                                if (changes.TryGetDeleteUserViewViewChange(deleteColumnViewChange.ViewId, out var deletedUserViewViewChange))
                                    await _dataStore.SetUserViewQueryAsync(deletedUserViewViewChange.Id, predicate: null, visibility: null);
                                // A column that is both updated and deleted in the same batch
                                // loses its identity flag.
                                if (changes.TryGetUpdateColumnViewChange(deleteColumnViewChange.ViewId, deleteColumnViewChange.Id, out var updatedColumnViewChange))
                                    await _dataStore.SetIsIdentityAsync(updatedColumnViewChange.ViewId, updatedColumnViewChange.Id, isIdentity: false);
                                break;
                            case DeleteUserViewParameterViewChange deleteUserViewParameterViewChange:
                                await _dataStore.DeleteUserViewParameterAsync(deleteUserViewParameterViewChange.ViewId, deleteUserViewParameterViewChange.Id);
                                if (changes.TryGetDeleteUserViewViewChange(deleteUserViewParameterViewChange.ViewId, out var deleteUserViewViewChange1))
                                    await _dataStore.SetUserViewQueryAsync(deleteUserViewViewChange1.Id, predicate: null, visibility: null);
                                break;
                            case DeleteUserViewViewChange deleteUserViewViewChange:
                                await _dataStore.DeleteUserViewAsync(deleteUserViewViewChange.Id);
                                break;
                            case MoveColumnViewChange moveColumnViewChange:
                                // Only a person who already has selection perspectives gets the
                                // move applied. For anyone else the change is skipped without an
                                // error. The view must be a selection view whose scope exists in
                                // that person's dictionary.
                                if (_selectionPerspectivesByPerson.TryGetValue(moveColumnViewChange.PerspectivePersonId, out var perspective))
                                    await perspective.perspectivesByScope[_views.OfType<ISelectionView>().FirstOrDefault(view => view.Id == moveColumnViewChange.ViewId)!.EntityScope].UpdateColumnOrderForMoveAsync(moveColumnViewChange.ViewId, moveColumnViewChange.ColumnId, moveColumnViewChange.Order);
                                break;
                            case SetUserViewParameterValueViewChange setUserViewParameterValueViewChange:
                                // Setting a value for a parameter that a user view is using is
                                // rejected.
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.UserViewUsedParameterIds.TryGetValue(setUserViewParameterValueViewChange.ViewId, out var setUserViewParameterValueViewChangeUserViewUsedParametrIds)
                                    && setUserViewParameterValueViewChangeUserViewUsedParametrIds.Contains(setUserViewParameterValueViewChange.ParameterId))
                                {
                                    _log.ApplyViewChangesRejectedFormulaCheckingParameterInUse(setUserViewParameterValueViewChange.ParameterId, setUserViewParameterValueViewChange.ViewId);
                                    return false;
                                }
                                await _dataStore.SetUserViewParameterValueAsync(setUserViewParameterValueViewChange.ViewId, setUserViewParameterValueViewChange.PerspectivePersonId, setUserViewParameterValueViewChange.ParameterId, setUserViewParameterValueViewChange.Value);
                                // The trait subject selection filter is updated only when the
                                // matching selection filter change in the batch has an empty scope
                                // id.
                                if (changes.TryGetSetSelectionFilterViewViewChange(setUserViewParameterValueViewChange.ViewId, out var setSelectionFilterViewViewChange) && setSelectionFilterViewViewChange.EntityScopeId == Guid.Empty)
                                    await _dataStore.UpdateTraitSubjectSelectionFilterBySelectionFilterViewAsync(setUserViewParameterValueViewChange.ViewId, setUserViewParameterValueViewChange.PerspectivePersonId);
                                break;
                            case SetViewAlertingByDefaultViewChange setViewAlertingByDefaultViewChange:
                                await _dataStore.SetViewAlertingByDefaultAsync(setViewAlertingByDefaultViewChange.ViewId, setViewAlertingByDefaultViewChange.IsAlertingByDefault);
                                break;
                            case UpdateColumnViewChange updateColumnViewChange:
                                // A column update is rejected when the same batch also deletes or
                                // updates its user view.
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.ClassifiedViewColumns.TryGetValue(updateColumnViewChange.ViewId, out var updatedColumns)
                                    && (changes.TryGetDeleteUserViewViewChange(updateColumnViewChange.ViewId, out _) || changes.TryGetUpdateUserViewViewChange(updateColumnViewChange.ViewId, out _)))
                                {
                                    var firstUpdatedColumn = updatedColumns.First();
                                    _log.ApplyViewChangesRejectedColumnMutatedWithUserViewWithoutDeletion(firstUpdatedColumn.Id, updateColumnViewChange.ViewId);
                                    return false;
                                }
                                // Unlike the create and delete checks, this test asks the first
                                // member-checkable view in the list, not the view with this
                                // ViewId.
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.ClassifiedViewColumns.TryGetValue(updateColumnViewChange.ViewId, out updatedColumns)
                                    && updatedColumns.FirstOrDefault(updatedColumn => !_views.OfType<IMemberCheckableView>().FirstOrDefault()!.HasColumnAsync(updatedColumn.Id).Result) is ViewColumnDefinition updatedColumn)
                                {
                                    _log.ApplyViewChangesRejectedColumnDoesNotExist(updatedColumn.Id, updateColumnViewChange.ViewId);
                                    return false;
                                }
                                await _dataStore.UpdateColumnAsync(updateColumnViewChange.ViewId, updateColumnViewChange.Id, updateColumnViewChange.Name, updateColumnViewChange.Display);
                                break;
                            case UpdateUserViewParameterViewChange updateUserViewParameterViewChange:
                                await _dataStore.UpdateUserViewParameterNameAsync(updateUserViewParameterViewChange.ViewId, updateUserViewParameterViewChange.Id, updateUserViewParameterViewChange.Name);
                                break;
                            case UpdateUserViewViewChange updateUserViewViewChange:
                                // An update is rejected when the view id is in
                                // ValidatedUserViewIds, and the log records its view constraints.
                                if (formulaCheckingContext is not null
                                    && formulaCheckingContext.ValidatedUserViewIds.Contains(updateUserViewViewChange.Id))
                                {
                                    _log.ApplyViewChangesRejectedViewIsInvalid(string.Join("; ", formulaCheckingContext.ViewConstraints[updateUserViewViewChange.Id]), updateUserViewViewChange.Id);
                                    return false;
                                }
                                await _dataStore.UpdateUserViewAsync(updateUserViewViewChange.Id, updateUserViewViewChange.Name, updateUserViewViewChange.Predicate, updateUserViewViewChange.Visibility);
                                break;
                            case UpdateViewPerspectiveOrderingViewChange updateViewPerspectiveOrderingViewChange:
                                await _dataStore.UpdatePersonUserViewPerspectiveOrderingAsync(updateViewPerspectiveOrderingViewChange.ViewId, updateViewPerspectiveOrderingViewChange.PerspectivePersonId, updateViewPerspectiveOrderingViewChange.Formula, updateViewPerspectiveOrderingViewChange.Descending);
                                break;
                        }
                    _log.ApplyViewChangesApplied(string.Join("; ", changes.Select(viewChange => viewChange.Description)), changes.Description);
                    return true;
                }
            }
            catch (Exception e)
            {
                _log.ApplyViewChangesApplierException(changes.Description, e);
                throw;
            }
        }
    }

    /// <summary>
    /// Adds a column after checking its display formula against the target view. The identity flag
    /// is set when the display formula resolves to the same most specific collection symbol as the
    /// view. For example, a display over the view's own scope is an identity column, while one that
    /// reaches into another collection is not.
    /// </summary>
    public async Task<bool> CreateColumnAsync(Guid viewId, Guid id, string name, IFormulaNode display)
    {
        _log.CreateColumnStarting(viewId, id, name);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.CreateColumnRejectedPrecondition(viewId, id, name, reason);
            return false;
        }
        // Only errors reject here. ApplyViewChangesAsync then checks the batch again for blocking
        // results.
        var formulaCheckingResults = await Task.WhenAll(targets.Select(view => view.CheckMembersAsync(display)));
        if (formulaCheckingResults.Any(_ => _.HasErrors))
        {
            _log.CreateColumnRejectedFormulaCheckingBlocking(viewId, id, name);
            return false;
        }
        var dataScopes = await _dataStore.DataScopesByPriorityAsync();
        var isIdentity = targets[0].MostSpecificEntityScopeCollectionSymbol == TachyonEntityScope.MostSpecificCollectionSymbol(display, FolioFormulaCheckingContext.DefaultResolveVisibilityIssue, dataScopes);
        _log.CreateColumnRecordingChanges(viewId, id, name, isIdentity);
        // The reader lock is held across ApplyViewChangesAsync, which takes the reader lock again
        // inside.
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = new ViewChanges(new CreateColumnViewChange(viewId, id, name, display, isIdentity).TrackGrants().Collection);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.CreateColumnRejectedPersistenceError(viewId, id, name);
        return result;
    }

    /// <summary>
    /// Creating a view runs two checks: the management view's member check and a creation checker
    /// for the new view. Either one reporting an error rejects the view.
    /// </summary>
    public async Task<bool> CreateUserViewAsync(Guid id, IEntityScope entityScope, string name, IFormulaNode predicate, IFormulaNode visibility, IReadOnlyDictionary<Guid, (string Name, DataType DataType, Guid? TraitId)>? parameters)
    {
        _log.CreateUserViewStarting(id, entityScope, name);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        // A default value change is built for each parameter that has a trait id or is not a List.
        // The person id is Guid.Empty, meaning the view-wide default, and the value is empty.
        var parameterDefaultsChange = parameters?.Where(_ => _.Value.TraitId is not null || _.Value.DataType != DataType.List).Select(_ => new SetUserViewParameterValueViewChange(id, Guid.Empty, _.Key, new RuntimeViewEntryValue(_.Value.DataType, null))).ToList();
        var parameterDefaults = parameterDefaultsChange is not null ? new ViewChanges(parameterDefaultsChange) : null;
        var formulaCheckingResults = await Task.WhenAll(views.OfType<UserViewManagementView>().Select(_ => _.CheckMembersAsync(id, predicate, visibility, parameterDefaults: parameterDefaults)).Concat(new[] { views.OfType<UserViewManagementView>().Single() }.Select(_ => _.CheckMembersAsync(new FolioUserViewCreationChecker(_lifetimeScope, _dataStore, _dynamoCore, _formulaChecker, _expressionObserver, _runtimeFormulaTranscoder, id, entityScope, predicate, visibility, true, _last.SystemDate, parameterDefaults: parameterDefaults)))));
        if (formulaCheckingResults.Any(_ => _.HasErrors))
        {
            _log.CreateUserViewRejectedFormulaCheckingBlocking(id, entityScope, name);
            return false;
        }
        _log.CreateUserViewRecordingChanges(id, entityScope, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // This line requires both parameters and parameterDefaultsChange to be non-null, and
        // exactly one default change. A selection filter change is added only when the scope id is
        // not empty.
        var viewChangesCollection = new[] { new CreateUserViewViewChange(id, entityScope, name, predicate, visibility, [.. parameters!], _runtimeFormulaTranscoder.Decode(parameterDefaultsChange!.Single().Value), [], []).TrackGrants().Collection }.Concat(entityScope.Id == Guid.Empty ? [] : [new SetSelectionFilterViewViewChange(entityScope.Id, id).TrackGrants().Collection]);
        if (parameters is not null)
            foreach (var pair in parameters)
            {
                viewChangesCollection = viewChangesCollection.Concat([new CreateUserViewParameterViewChange(id, pair.Key, pair.Value.Name, pair.Value.DataType, pair.Value.TraitId).TrackGrants().Collection]);
                // A parameter backed by a trait gets two extra columns. One holds the reference
                // list of the trait values, and the other maps its filter members, which makes it
                // the identity column.
                if (pair.Value.TraitId is not null)
                {
                    // Version 7 GUIDs are time-ordered, so columns created later sort after
                    // earlier ones.
                    var guid2 = Guid.CreateVersion7();
                    viewChangesCollection = viewChangesCollection.Concat([new CreateColumnViewChange(id, guid2, $"{pair.Value.Name}_RefList", new FormulaEntity(Guid.Empty, [pair.Key, pair.Value.TraitId.Value]), isIdentity: false).TrackGrants().Collection]);
                    viewChangesCollection = viewChangesCollection.Concat([new CreateColumnViewChange(id, Guid.CreateVersion7(), $"{pair.Value.Name}_FilterMembers", new FormulaTextObjectMemberAccess(pair.Value.Name, "ToImmutableSortedDictionary", StringComparer.InvariantCulture, FormulaTextObjectMemberAccessType.ToImmutableSortedDictionary, $"ToImmutableSortedDictionary({pair.Value.Name}, TraitValue(@this), @this)"), isIdentity: true).TrackGrants().Collection]);
                }
            }
        var changes = new ViewChanges([.. viewChangesCollection]);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.CreateUserViewRejectedPersistenceError(id, entityScope, name);
        return result;
    }

    /// <summary>
    /// The same pair of trait columns is added here as in CreateUserViewAsync, but the list column
    /// ends in "_List" rather than "_RefList". Parameter creation runs no formula check of its own.
    /// </summary>
    public async Task<bool> CreateUserViewParameterAsync(Guid viewId, Guid id, string name, DataType dataType, Guid? traitId)
    {
        _log.CreateUserViewParameterStarting(viewId, id, name, dataType, traitId);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.CreateUserViewParameterRejectedPrecondition(viewId, id, name, dataType, traitId, reason);
            return false;
        }
        _log.CreateUserViewParameterRecordingChanges(viewId, id, name, dataType, traitId);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var createUserViewParameterViewChange = new CreateUserViewParameterViewChange(viewId, id, name, dataType, traitId).TrackGrants().Collection;
        var collection = createUserViewParameterViewChange;
        if (traitId is not null)
        {
            var guid2 = Guid.CreateVersion7();
            collection = [.. collection, new CreateColumnViewChange(viewId, guid2, $"{name}_List", new FormulaEntity(Guid.Empty, [id, traitId.Value]), isIdentity: false).TrackGrants().Collection];
            collection = [.. collection, new CreateColumnViewChange(viewId, Guid.CreateVersion7(), $"{name}_FilterMembers", new FormulaTextObjectMemberAccess(name, "ToImmutableSortedDictionary", StringComparer.InvariantCulture, FormulaTextObjectMemberAccessType.ToImmutableSortedDictionary, $"ToImmutableSortedDictionary({name}, TraitValue(@this), @this)"), isIdentity: true).TrackGrants().Collection];
        }
        var changes = new ViewChanges(collection);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.CreateUserViewParameterRejectedPersistenceError(viewId, id, name, dataType, traitId);
        return result;
    }

    /// <summary>
    /// Deleting a column cascades. A user view that owns the column is deleted too, any user view
    /// that depends on those deletions is deleted, and each deleted view adds the clean-up changes
    /// from the management view.
    /// </summary>
    public async Task<bool> DeleteColumnAsync(Guid viewId, Guid id)
    {
        _log.DeleteColumnStarting(viewId, id);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.DeleteColumnRejectedPrecondition(viewId, id, reason);
            return false;
        }
        // Every member-checkable view is checked, not only the target, because other views may
        // refer to the column.
        var formulaCheckingResults = await Task.WhenAll(views.Select(_ => _.CheckMembersAsync(viewId, id, name: "DeleteColumnErrorsPresent", predicateErrorFilter: _ => true, visibilityErrorFilter: _ => true)));
        if (formulaCheckingResults.Any(_ => _.HasBlocking))
        {
            _log.DeleteColumnRejectedFormulaCheckingBlocking(viewId, id);
            return false;
        }
        _log.DeleteColumnRecordingChanges(viewId, id);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var deleteViewChangesCollection = new ViewChanges(new DeleteColumnViewChange(viewId, id).Collection);
        // Single throws when the view has been removed since the precondition check above.
        if (_views.Single(_ => _.Id == viewId) is IUserView userView)
            deleteViewChangesCollection = [.. deleteViewChangesCollection, new DeleteUserViewViewChange(viewId)];
        var viewChanges = new ViewChanges(deleteViewChangesCollection.Collection.Select(_ => _.TrackGrants().Collection));
        // Dependencies are found from the grant-tracked form of the deletions, but the batch
        // applied uses the untracked deletions plus the dependents.
        var affectedUserViewIds = _views.OfType<UserView>().Where(userView => userView.DependsOn(viewChanges)).Select(_ => _.Id).ToArray();
        var deleteUserViewViewChanges = new ViewChanges(affectedUserViewIds.Select(id => new DeleteUserViewViewChange(id)));
        var viewChangesCollection = deleteViewChangesCollection.Collection.Concat(deleteUserViewViewChanges.Collection);
        viewChangesCollection = viewChangesCollection.Concat(await Task.WhenAll(deleteUserViewViewChanges.OfType<DeleteUserViewViewChange>().Select(viewChange => _views.OfType<UserViewManagementView>().Single().GetCleanChangesForDeletionAsync(viewChange.Id))));
        _log.DeleteColumnDeletingViews(viewId, id, affectedUserViewIds);
        var changes = new ViewChanges(viewChangesCollection);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.DeleteColumnRejectedPersistenceError(viewId, id);
        return result;
    }

    /// <summary>
    /// Only views that are neither deleted nor affected are checked, and the deleted id is marked
    /// so that process formulas referring to it are not reported.
    /// </summary>
    public async Task<bool> DeleteUserViewAsync(Guid id)
    {
        _log.DeleteUserViewStarting(id);
        List<UserView> views;
        List<UserView> targets;
        Guid[] affectedUserViewIds;
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
        {
            var userViews = _views.OfType<UserView>().ToList();
            targets = _views.Where(_ => _.Id == id).OfType<UserView>().ToList();
            // A view is affected when it uses the deleted id as a parameter or as a view.
            affectedUserViewIds = userViews.Where(_ => _.UsedParameterIds.Contains(id) || _.UsedViewIds.Contains(id)).Select(_ => _.Id).ToArray();
            var allTargetIds = targets.Select(_ => _.Id).Concat(affectedUserViewIds).ToArray();
            views = userViews.Where(_ => !allTargetIds.Contains(_.Id)).ToList();
        }
        if (targets.Count == 0)
        {
            var reason = $"View {id} does not exist or is not a Folio user view";
            _log.DeleteUserViewRejectedPrecondition(id, reason);
            return false;
        }
        var formulaCheckingResults = await Task.WhenAll(views.Select(_ => _.CheckMembersAsync(id, suppressProcessFormulaValidationOnDeletedViewIds: [id])));
        if (formulaCheckingResults.Any(_ => _.HasBlocking))
        {
            _log.DeleteUserViewRejectedFormulaCheckingBlocking(id);
            return false;
        }
        _log.DeleteUserViewRecordingChanges(id);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var deleteViewChanges = new ViewChanges(new DeleteUserViewViewChange(id).Collection);
        var viewChanges = new ViewChanges(deleteViewChanges.Collection.Select(_ => _.TrackGrants().Collection));
        var viewChangesCollection = deleteViewChanges.Collection.Concat(_views.OfType<UserView>().Where(userView => userView.DependsOn(viewChanges)).Select(_ => new DeleteUserViewViewChange(_.Id).TrackGrants().Collection));
        // The clean-up changes from the management view go last, after every view deletion.
        viewChangesCollection = viewChangesCollection.Concat(await _views.OfType<UserViewManagementView>().Single().GetCleanChangesForDeletionAsync(id));
        _log.DeleteUserViewDeletingViews(id, affectedUserViewIds);
        var changes = new ViewChanges(viewChangesCollection);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.DeleteUserViewRejectedPersistenceError(id);
        return result;
    }

    /// <summary>
    /// Deleting a parameter also deletes every column outside the built-in views whose formula uses
    /// it. Any user view that depends on those deletions is then deleted along with its clean-up
    /// changes.
    /// </summary>
    public async Task<bool> DeleteParameterAsync(Guid viewId, Guid id)
    {
        _log.DeleteParameterStarting(viewId, id);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.DeleteParameterRejectedPrecondition(viewId, id, reason);
            return false;
        }
        // Process setup errors other than a missing parameter block the deletion, and process
        // formula errors count only when they name this parameter.
        var formulaCheckingResults = await Task.WhenAll(views.Select(_ => _.CheckMembersAsync(viewId, parameterId: id, name: "DeleteParameterErrorsPresent", predicateErrorFilter: _ => true, visibilityErrorFilter: _ => true, processSetupErrorFilter: _ => _ is not FormulaParameterParameterNotPresentError, processFormulaErrorFilter: _ => _.Parameters.Any(_ => _.ParameterId == id))));
        if (formulaCheckingResults.Any(_ => _.HasBlocking))
        {
            _log.DeleteParameterRejectedFormulaCheckingBlocking(viewId, id);
            return false;
        }
        _log.DeleteParameterRecordingChanges(viewId, id);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var deleteUserViewParameterViewChanges = new ViewChanges(new DeleteUserViewParameterViewChange(viewId, id).TrackGrants().Collection);
        var userViews = _views.OfType<UserView>();
        var columnsToDelete = from userView in userViews
                              where !userView.IsBuiltInView
                              let columnIds = userView.ColumnUsedParameterIds.Where(_ => _.Value.Contains(id)).Select(_ => _.Key)
                              from columnToDeleteId in columnIds
                              select (userView, columnToDeleteId);
        var viewChangesCollection2 = columnsToDelete.Aggregate(deleteUserViewParameterViewChanges.Collection, (items, toDelete) => items.Concat(new DeleteColumnViewChange(toDelete.userView.Id, toDelete.columnToDeleteId).TrackGrants().Collection));
        var deleteViewChanges = new ViewChanges(viewChangesCollection2);
        var affectedUserViewIds = userViews.Where(userView => userView.DependsOn(deleteViewChanges)).Select(_ => _.Id).ToArray();
        viewChangesCollection2 = viewChangesCollection2.Concat(affectedUserViewIds.Select(id => new DeleteUserViewViewChange(id).TrackGrants().Collection));
        viewChangesCollection2 = viewChangesCollection2.Concat(await Task.WhenAll(viewChangesCollection2.OfType<DeleteUserViewViewChange>().Select(viewChange => _views.OfType<UserViewManagementView>().Single().GetCleanChangesForDeletionAsync(viewChange.Id))));
        // The log lists every user view deleted by the final batch.
        _log.DeleteParameterDeletingViews(viewId, id, [.. from change in viewChangesCollection2
                                                        let userViewChange = change as DeleteUserViewViewChange
                                                        where userViewChange is not null
                                                        select userViewChange.Id]);
        var changes = new ViewChanges(viewChangesCollection2);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.DeleteParameterRejectedPersistenceError(viewId, id);
        return result;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a person with no selection perspectives. The dictionary
    /// returned is a live read-only view, not a copy.
    /// </summary>
    public async Task<IReadOnlyDictionary<IEntityScope, IFolioViewPerspective>> GetSelectionPerspectivesAsync(Guid perspectivePersonId)
    {
        using var _ = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        using (_selectionPerspectivesGate.EnterScope())
            return _selectionPerspectivesByPerson[perspectivePersonId].perspectivesByScopeView;
    }

    /// <summary>
    /// Finds people whose time-keeping assignable list includes a person holding a value for
    /// workItemId. When personId is among them, personId is returned, otherwise the first match. An
    /// empty result gives (false, null, []).
    /// </summary>
    public async ValueTask<(bool Success, Guid? PersonId, IReadOnlyList<Guid> ImplicatingPeople)> FindAsync(Guid personId, Guid workItemId)
    {
        IReadOnlyList<Guid> implicatingPeople;
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            implicatingPeople = [.. _people.Where(_ => _.ExposedTraitValuesByTraitId.TryGetValue(TimeKeepingAssignableTrait.Id, out var value) && (value as IDynamoListTraitValue)!.Any(subImplicatingPerson => subImplicatingPerson.Entity is IDynamoPerson && subImplicatingPerson.Entity.ExposedTraitValuesByTraitId.ContainsKey(workItemId))).Cast<IDynamoPerson>().Select(_ => _.Id)];
        return implicatingPeople.Count == 0 ? (false, null, []) : implicatingPeople.Contains(personId) ? (true, personId, implicatingPeople) : (true, implicatingPeople.First(), implicatingPeople);
    }

    /// <summary>
    /// The caller owns the returned query and must dispose it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public async ValueTask<IObservableCollectionQuery<IViewPerspective>> GetViewPerspectivesAsync(Guid personId)
    {
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
            return _views.ToObservableCollectionQuery(_expressionObserver).SelectMany(view => view.PerspectivesAsObservableCollectionQuery).Where(perspective => perspective.Person.Id == personId).RefDispose();
    }

    /// <summary>
    /// Both queue processors are started before any event is queued, so the initial Reset and later
    /// collection events are always consumed.
    /// </summary>
    async Task InitializeAsync()
    {
        var queueEntityScopesCollectionChangeQueueTask = ProcessEntityScopesCollectionChangeQueueAsync();
        var queueTraitSubjectsCollectionChangeQueueTask = ProcessTraitSubjectsCollectionChangeQueueAsync();
        List<Task> initializationTasks;
        IDisposable d;
        IReadOnlyList<bool> intializedViewSucceededResults;
        IReadOnlyList<IView> snapshot;
        using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
        {
            snapshot = _views;
            initializationTasks = [.. from view in snapshot
                                    select view.Initialization, _people.Initialization, _listValueTraits.Initialization];
            // Builds the distinct set of entity scopes for the people and list-value trait
            // entities. It is disposed only in the finally block below, after every initialization
            // task has finished.
            d = _peopleEntitiesQuery.Concat(_listValueTraitsEntitiesQuery).Select(_ => ((IDynamoEntity)_).EntityScope).Distinct().ToObservableConcurrentSet(out var collection);
            _builtInScopes.CollectionChanged += (o, e) => _entityScopesCollectionChangeQueue.Enqueue(e.Clone());
            // Any change to the full scope set resets the built-in scope collection, whose own
            // changes are queued by the handler above.
            _allEntityScopes.CollectionChanged += _builtInScopes.ResetCollection;
            if (d is IDisposable disposable)
                _allEntityScopes.CollectionChanged += (o, e) => _entityScopesCollectionChangeQueue.Enqueue(e.Clone(disposeNewItems: e.Action is not NotifyCollectionChangedAction.Add));
            else
                _entityScopesCollectionChangeQueue.Enqueue(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _builtInTraitSubjects.CollectionChanged += (o, e) => _traitSubjectsCollectionChangeQueue.Enqueue(e.Clone());
            _allTraitSubjects.CollectionChanged += _builtInTraitSubjects.ResetCollection;
            // The first queued event for trait subjects is a Reset, so the processor begins with a
            // full load.
            _traitSubjectsCollectionChangeQueue.Enqueue(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // The termination waits are added last. Because of them the finally block cannot
            // finish until TerminateAsync has run.
            initializationTasks = [.. initializationTasks, _entityScopesCollectionChangeQueueTerminated.WaitAsync(), _traitSubjectsCollectionChangeQueueTerminated.WaitAsync()];
        }
        try
        {
            intializedViewSucceededResults = await Task.WhenAll(snapshot.Select(InitializeSystemViewAsync));
        }
        finally
        {
            // This runs even when view initialization throws, so the scope set is disposed and
            // both queue processors are awaited.
            await Task.WhenAll(initializationTasks);
            d.Dispose();
            await queueEntityScopesCollectionChangeQueueTask;
            await queueTraitSubjectsCollectionChangeQueueTask;
        }
        // Failures of individual views surface only here, after cleanup, as one exception.
        if (intializedViewSucceededResults.Any(_ => _ is false))
            throw new InvalidOperationException("One or more system views failed to initialize");
    }

    /// <summary>
    /// A failing view is logged and reported as false instead of throwing, so the other views still
    /// finish initializing.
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
        var changes = new ViewChanges(new MoveColumnViewChange(viewId, perspectivePersonId, columnId, order).TrackGrants().Collection);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.MoveColumnRejectedPersistenceError(viewId, perspectivePersonId, columnId, order);
        return result;
    }

    public async Task<IChart> OpenChartAsync(Guid viewId, Guid perspectivePersonId, ChartDefinition definition)
    {
        _log.OpenChartStarting(viewId, perspectivePersonId, definition.Title, definition.ColumnsById.Count);
        using var _ = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        // Single throws when the id matches no view or more than one. The reader lock is held for
        // the whole time the chart opens.
        var view = _views.Single(_ => _.Id == viewId);
        var result = await view.OpenChartAsync(perspectivePersonId, definition);
        _log.OpenChartResult(viewId, perspectivePersonId, definition.Title, result as IEntityLink);
        return result;
    }

    public async Task<IViewPerspectivePager> OpenPagerAsync(Guid viewId, Guid perspectivePersonId, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination)
    {
        _log.OpenPagerStarting(viewId, perspectivePersonId, isFirstColumnOnly, pagination.Size, pagination.Offset);
        var view_ = _views.Single(view => view.Id == viewId);
        // Only selection views open their pager under the reader lock. Other views open it without
        // taking the lock.
        if (view_ is ISelectionView view)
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
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.SetUserViewParameterValueRejectedPrecondition(viewId, perspectivePersonId, parameterId, value, reason);
            return false;
        }
        var formulaCheckingResults = await Task.WhenAll(views.Select(_ => _.CheckMembersAsync(viewId, parameterId: parameterId, name: "SetUserViewParameterValueErrorsPresent", parameterValue: value, parameterValueErrorFilter: _ => true)));
        if (formulaCheckingResults.Any(_ => _.HasBlocking))
        {
            _log.SetUserViewParameterValueRejectedFormulaCheckingBlocking(viewId, perspectivePersonId, parameterId, value);
            return false;
        }
        _log.SetUserViewParameterValueRecordingChanges(viewId, perspectivePersonId, parameterId, value);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var viewChanges = new ViewChanges(new SetUserViewParameterValueViewChange(viewId, perspectivePersonId, parameterId, value).TrackGrants().Collection);
        // The batch holds the value change plus any follow-up changes the management view derives
        // from it.
        var changes = new ViewChanges(viewChanges.Collection.Concat(await _views.OfType<UserViewManagementView>().Single().GetParameterValueViewChangesAsync(viewChanges)));
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.SetUserViewParameterValueRejectedPersistenceError(viewId, perspectivePersonId, parameterId, value);
        return result;
    }

    public async Task<bool> SetViewAlertingByDefaultAsync(Guid viewId, bool isAlertingByDefault)
    {
        _log.SetViewAlertingByDefaultStarting(viewId, isAlertingByDefault);
        var targets = _views.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.SetViewAlertingByDefaultRejectedPrecondition(viewId, isAlertingByDefault, reason);
            return false;
        }
        _log.SetViewAlertingByDefaultRecordingChanges(viewId, isAlertingByDefault);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = new ViewChanges(new SetViewAlertingByDefaultViewChange(viewId, isAlertingByDefault));
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.SetViewAlertingByDefaultRejectedPersistenceError(viewId, isAlertingByDefault);
        return result;
    }

    /// <summary>
    /// The termination events are set first so InitializeAsync can finish. The writer lock then
    /// waits for every reader to leave before the views are disposed.
    /// </summary>
    public async ValueTask TerminateAsync()
    {
        _log.TerminatingStarting(managerType: GetType().FullName!);
        _entityScopesCollectionChangeQueueTerminated.Set();
        _traitSubjectsCollectionChangeQueueTerminated.Set();
        using (await _collectionSynchronizationReaderWriterLock.WriterLockAsync())
        {
            _log.TerminatingTerminatingViews(managerType: GetType().FullName!, viewCount: _views.Count, viewIds: _views.Select(_ => _.Id).ToArray());
            // Views are disposed in parallel. Failures are logged and not rethrown, so termination
            // always completes.
            try { await Task.WhenAll(_views.OfType<IAsyncDisposable>().Select(_ => _.DisposeAsync().AsTask())); }
            catch (Exception e) { _log.TerminatingViewTerminationException(viewManagerType: GetType().FullName!, e); }
        }
        _log.TerminatingCompleted(managerType: GetType().FullName!);
    }

    public async Task<bool> UpdateColumnAsync(Guid viewId, Guid id, string name, IFormulaNode display)
    {
        _log.UpdateColumnStarting(viewId, id, name);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.UpdateColumnRejectedPrecondition(viewId, id, name, reason);
            return false;
        }
        var formulaCheckingResults = await Task.WhenAll(targets.Select(view => view.CheckMembersAsync(viewId, id, name: "UpdateColumnPredicateErrorsPresent", display: display)));
        if (formulaCheckingResults.Any(_ => _.HasErrors))
        {
            _log.UpdateColumnRejectedFormulaCheckingBlocking(viewId, id, name);
            return false;
        }
        var dataScopes = await _dataStore.DataScopesByPriorityAsync();
        var isIdentity = targets[0].MostSpecificEntityScopeCollectionSymbol == TachyonEntityScope.MostSpecificCollectionSymbol(display, FolioFormulaCheckingContext.DefaultResolveVisibilityIssue, dataScopes);
        _log.UpdateColumnRecordingChanges(viewId, id, name, isIdentity);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var updateColumnViewChange = new UpdateColumnViewChange(viewId, id, name, display, isIdentity).TrackGrants().Collection;
        var changes = new ViewChanges(updateColumnViewChange);
        // The management view's clean-up changes for the update are added to the same batch and
        // applied together with it.
        changes = [.. changes, ..await _views.OfType<UserViewManagementView>().Single().GetCleanChangesForUpdateAsync(changes)];
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateColumnRejectedPersistenceError(viewId, id, name);
        return result;
    }

    public async Task<bool> UpdateViewAsync(Guid id, string name, IFormulaNode predicate, IFormulaNode visibility)
    {
        _log.UpdateUserViewStarting(id, name);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == id).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {id} does not exist or is not a Folio user view";
            _log.UpdateUserViewRejectedPrecondition(id, name, reason);
            return false;
        }
        var target = targets.Single();
        // Like creation, an update runs the member check and the creation checker with the view's
        // current entity scope. The false argument separates an update from a create.
        var formulaCheckingResults = await Task.WhenAll(views.OfType<UserViewManagementView>().Select(_ => _.CheckMembersAsync(id, name: "UpdateUserViewPredicateErrorsPresent", predicate: predicate, visibility: visibility)).Concat(new[] { views.OfType<UserViewManagementView>().Single() }.Select(_ => _.CheckMembersAsync(new FolioUserViewCreationChecker(_lifetimeScope, _dataStore, _dynamoCore, _formulaChecker, _expressionObserver, _runtimeFormulaTranscoder, id, target.EntityScope, predicate, visibility, false, _last.SystemDate)))));
        if (formulaCheckingResults.Any(_ => _.HasErrors))
        {
            _log.UpdateUserViewRejectedFormulaCheckingBlocking(id, name);
            return false;
        }
        _log.UpdateUserViewRecordingChanges(id, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var updateUserViewViewChange = new UpdateUserViewViewChange(id, name, predicate, visibility).TrackGrants().Collection;
        var changes = new ViewChanges(updateUserViewViewChange);
        changes = [.. changes, .. await _views.OfType<UserViewManagementView>().Single().GetCleanChangesForUpdateAsync(changes)];
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateUserViewRejectedPersistenceError(id, name);
        return result;
    }

    public async Task<bool> UpdateParameterAsync(Guid viewId, Guid id, string name)
    {
        _log.UpdateParameterStarting(viewId, id, name);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IUserView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.UpdateParameterRejectedPrecondition(viewId, id, name, reason);
            return false;
        }
        _log.UpdateParameterRecordingChanges(viewId, id, name);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var changes = new ViewChanges(new UpdateUserViewParameterViewChange(viewId, id, name).TrackGrants().Collection);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateParameterRejectedPersistenceError(viewId, id, name);
        return result;
    }

    /// <summary>
    /// The ordering formula is checked against every member-checkable view as a display formula for
    /// this person's perspective. Only errors reject it.
    /// </summary>
    public async Task<bool> UpdateViewPerspectiveOrderingAsync(Guid viewId, Guid perspectivePersonId, IFormulaNode formula, bool descending)
    {
        _log.UpdateViewPerspectiveOrderingStarting(viewId, perspectivePersonId, formula, descending);
        var snapshots = _views.ToList();
        var views = snapshots.OfType<IMemberCheckableView>().ToList();
        var targets = snapshots.Where(_ => _.Id == viewId).OfType<IMemberCheckableView>().ToList();
        if (targets.Count == 0)
        {
            var reason = $"View {viewId} does not exist or is not a Folio user view";
            _log.UpdateViewPerspectiveOrderingRejectedPrecondition(viewId, perspectivePersonId, formula, descending, reason);
            return false;
        }
        var formulaCheckingResults = await Task.WhenAll(views.Select(_ => _.CheckMembersAsync(viewId, name: "UpdateViewPerspectiveOrderingFormulaErrorsPresent", perspectivePersonId: perspectivePersonId, display: formula)));
        if (formulaCheckingResults.Any(_ => _.HasErrors))
        {
            _log.UpdateViewPerspectiveOrderingRejectedFormulaCheckingBlocking(viewId, perspectivePersonId, formula, descending);
            return false;
        }
        _log.UpdateViewPerspectiveOrderingRecordingChanges(viewId, perspectivePersonId, formula, descending);
        using var _1 = await _collectionSynchronizationReaderWriterLock.ReaderLockAsync();
        var updateViewPerspectiveOrderingViewChange = new UpdateViewPerspectiveOrderingViewChange(viewId, perspectivePersonId, formula, descending).TrackGrants().Collection;
        var changes = new ViewChanges(updateViewPerspectiveOrderingViewChange);
        var result = await ApplyViewChangesAsync(changes);
        if (!result)
            _log.UpdateViewPerspectiveOrderingRejectedPersistenceError(viewId, perspectivePersonId, formula, descending);
        return result;
    }
}
