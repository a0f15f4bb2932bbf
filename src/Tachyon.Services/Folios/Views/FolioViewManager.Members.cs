/*
 * Keeps the manager's name-sorted list of views in step with two changing key sets, entity scopes
 * and trait subjects, and defines the manager's log. Two queue processors each wait for a queued
 * change and then reconcile under the shared collection reader lock. Views whose key has gone are
 * taken out of the list and terminated. Keys without a view get a new one from CreateView, started
 * through InitializeSystemViewAsync. Each change made here to the list takes _viewsGate, each add
 * re-sorts it by name, and after every pass the selection perspectives are regrouped per person.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public partial class FolioViewManager
{
    readonly Log _log;
    /// <summary>
    /// Guards changes to _views, which the queue processors and the mutators make from different threads.
    /// </summary>
    readonly Lock _viewsGate = new();
    readonly DateOnly? _systemDateApiOverride;
    Task? _queueEntityScopesCollectionChangeQueueTask;
    Task? _queueTraitSubjectsCollectionChangeQueueTask;
    /// <summary>
    /// Set once each queue processor has consumed its initial Reset.
    /// </summary>
    readonly TaskCompletionSource _entityScopesInitialized = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Both sources resume their waiters asynchronously, so awaiting code does not run inline on
    /// the processor's thread inside TrySetResult.
    /// </summary>
    readonly TaskCompletionSource _traitSubjectsInitialized = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// The orders <see cref="Views"/> is kept in.
    /// </summary>
    static class ViewOrderer
    {
        /// <summary>
        /// Culture-aware and case-insensitive, so "alpha" and "Alpha" compare equal and their order
        /// relative to each other is left to the sort.
        /// </summary>
        public static readonly IComparer<IView> Name = Comparer<IView>.Create((x, y) => StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name));
    }

    /// <summary>
    /// The changes of one view; what is not given stays as it is.
    /// </summary>
    static ViewChanges Changes(Guid viewId, string? name = null, bool isPredicateChanged = false, IFormulaNode? predicate = null, bool isVisibilityChanged = false, IFormulaNode? visibility = null, IReadOnlyList<ViewParameterDefinition>? createdParameters = null, IReadOnlyDictionary<Guid, string>? renamedParameters = null, IReadOnlyList<Guid>? deletedParameterIds = null, IReadOnlyList<ViewColumnDefinition>? createdColumns = null, IReadOnlyList<ViewColumnDefinition>? updatedColumns = null, IReadOnlyList<Guid>? deletedColumnIds = null, bool? isAlertingByDefault = null) =>
        new(viewId, null, name, isPredicateChanged, predicate, isVisibilityChanged, visibility, createdParameters, renamedParameters, deletedParameterIds, createdColumns, updatedColumns, deletedColumnIds, isAlertingByDefault);

    /// <summary>
    /// Makes a view of the kind its options give and adds it to <see cref="Views"/>.
    /// </summary>
    FolioView CreateView(ViewOptions options)
    {
        // Autofac supplies the options and this manager as typed parameters, so the view's
        // constructor gets them by type. The view is not initialized here; callers start it
        // afterwards with InitializeSystemViewAsync.
        var view = _lifetimeScope.Resolve<FolioView>(TypedParameter.From(options), TypedParameter.From<IViewManager>(this));
        using (_viewsGate.EnterScope())
        {
            _views.Add(view);
            // The whole list is re-sorted on every add so that Views stays ordered by name; adding
            // beta to [alpha, gamma] gives [alpha, beta, gamma].
            _views.SortInPlace(ViewOrderer.Name);
        }
        return view;
    }

    /// <summary>
    /// A user view whose entity scope changed is read again from the store in place of the one that was.
    /// </summary>
    async Task ReplaceUserViewAsync(IView view, IEntityScope entityScope)
    {
        // The old view leaves the list before it is terminated, so the list never holds a
        // terminated view. Until CreateView below adds the replacement, no view with this Id is in
        // the list.
        using (_viewsGate.EnterScope())
            _views.Remove(view);
        await view.TerminateAsync();
        // The replacement keeps the old Id but carries the new entity scope, and it is started
        // through the same initialization path as the system views.
        await InitializeSystemViewAsync(CreateView(new UserViewOptions { Id = view.Id, EntityScope = entityScope, CollectionSynchronizationReaderWriterLock = _collectionSynchronizationReaderWriterLock, PeopleQuery = _peopleQuery }));
    }

    /// <summary>
    /// Keeps a selection view for each entity scope: the built-in types and the list values of each list trait.
    /// </summary>
    Task ProcessEntityScopesCollectionChangeQueueAsync() =>
        ProcessCollectionChangeQueueAsync(_entityScopesCollectionChangeQueue, _entityScopesCollectionChangeQueueTerminated, _entityScopesInitialized,
            () => [.. _builtInScopes.Concat(_allEntityScopes)],
            view => view.Kind.TryPickT1(out var selection, out _) ? selection.EntityScope : null,
            scope => new EntityScopeViewOptions { EntityScope = scope, CollectionSynchronizationReaderWriterLock = _collectionSynchronizationReaderWriterLock, PeopleQuery = _peopleQuery });

    /// <summary>
    /// Keeps a view for each trait subject: the built-in types and the list values of each list trait.
    /// </summary>
    Task ProcessTraitSubjectsCollectionChangeQueueAsync() =>
        ProcessCollectionChangeQueueAsync(_traitSubjectsCollectionChangeQueue, _traitSubjectsCollectionChangeQueueTerminated, _traitSubjectsInitialized,
            () => [.. _builtInTraitSubjects.Concat(_allTraitSubjects)],
            view => view.Kind.TryPickT2(out var traitSubject, out _) ? traitSubject.TraitSubject : null,
            traitSubject => new TraitSubjectViewOptions { TraitSubject = traitSubject, CollectionSynchronizationReaderWriterLock = _collectionSynchronizationReaderWriterLock, PeopleQuery = _peopleQuery });

    /// <summary>
    /// After each queued change, makes a view for each key that has none and lets go of the views whose key is gone.
    /// </summary>
    async Task ProcessCollectionChangeQueueAsync<TKey>(Nito.AsyncEx.AsyncProducerConsumerQueue<object> queue, Nito.AsyncEx.AsyncManualResetEvent terminated, TaskCompletionSource initialized, Func<IReadOnlyList<TKey>> getKeys, Func<FolioView, TKey?> keyOf, Func<TKey, ViewOptions> optionsOf)
        where TKey : class
    {
        // getKeys gives the wanted keys, and keyOf gives the key a view stands for, or null for
        // views of another kind. optionsOf gives the options for making a view for a missing key.
        // Keys are compared with default equality.
        try
        {
            // The loop runs one full reconcile per dequeued item until the termination event is
            // set.
            while (!terminated.IsSet)
            {
                var dequeueTask = queue.DequeueAsync();
                // Racing the dequeue against the termination event lets the loop stop while it is
                // idle. If termination wins, the loop ends without reconciling.
                if (dequeueTask != await Task.WhenAny(dequeueTask, terminated.WaitAsync()))
                    break;
                // The dequeued item only signals that a pass is due; apart from being disposed
                // when it is disposable, its content is ignored. A burst of several changes
                // therefore leads to several full passes.
                if (await dequeueTask is IDisposable disposable)
                    disposable.Dispose();
                // Keys are read fresh on each pass, so the pass matches the state at this moment
                // rather than the single change that woke it.
                var keys = getKeys();
                List<FolioView> created = [];
                List<FolioView> gone;
                // The reader lock is shared, so both processors can be in here at once. _viewsGate
                // is what serializes their edits to the list.
                using (await _collectionSynchronizationReaderWriterLock.ReaderLockAsync())
                {
                    // Only views that keyOf maps to a key take part, that is, views of this
                    // processor's kind. Views of other kinds are never removed or matched here.
                    var views = _views.OfType<FolioView>().Select(view => (view, key: keyOf(view))).Where(pair => pair.key is not null).ToList();
                    // Example: keys {A, B, C} and views keyed A and D give gone = [the D view];
                    // the loop below then creates views for B and C.
                    gone = [.. views.Where(pair => !keys.Contains(pair.key!)).Select(pair => pair.view)];
                    using (_viewsGate.EnterScope())
                        foreach (var view in gone)
                            _views.Remove(view);
                    // Matching uses the snapshot taken above. CreateView takes _viewsGate itself,
                    // so this loop sits outside the gate block.
                    foreach (var key in keys.Where(key => !views.Any(pair => Equals(pair.key, key))))
                        created.Add(CreateView(optionsOf(key)));
                }
                // Termination and initialization wait until the reader lock is released, so slow
                // view work does not hold it.
                foreach (var view in gone)
                    await view.TerminateAsync();
                // New views initialize concurrently, and the pass waits for all of them before it
                // regroups perspectives.
                await Task.WhenAll(created.Select(InitializeSystemViewAsync));
                UpdateSelectionPerspectives();
                // Only the first completed pass completes the signal; later calls are no-ops.
                initialized.TrySetResult();
            }
        }
        finally
        {
            // The signal is also completed on termination, or when anything above throws. Code
            // awaiting initialization is then released even if no pass ever finished.
            initialized.TrySetResult();
        }
    }

    /// <summary>
    /// Gives each person the perspectives of the selection views by their entity scopes.
    /// </summary>
    void UpdateSelectionPerspectives()
    {
        // Selection views are the second case of Kind, the same case that the entity-scope
        // processor keys by.
        var selectionViews = _views.OfType<FolioView>().Where(view => view.Kind.IsT1).ToList();
        using (_selectionPerspectivesGate.EnterScope())
            foreach (var perspective in selectionViews.SelectMany(view => view.ViewPerspectives).OfType<IFolioViewPerspective>())
            {
                // A person gets a dictionary on their first perspective; later perspectives of the
                // same person reuse it.
                if (!_selectionPerspectivesByPerson.TryGetValue(perspective.PerspectivePersonId, out var perspectives))
                {
                    var byScope = new ObservableConcurrentDictionary<IEntityScope, IFolioViewPerspective>();
                    // The same dictionary fills both slots of the tuple, so an entry written
                    // through perspectivesByScope is seen through the other slot too.
                    _selectionPerspectivesByPerson[perspective.PerspectivePersonId] = perspectives = (byScope, byScope);
                }
                // Entries are keyed by the view's entity scope, so a person has at most one
                // perspective per scope. A later perspective for the same person and scope
                // overwrites the earlier one.
                perspectives.perspectivesByScope[((FolioView)perspective.View).EntityScope] = perspective;
            }
    }

    /// <summary>
    /// The manager's log: each event is written with its name and arguments.
    /// </summary>
    sealed class Log(ILogger<FolioViewManager> logger)
    {
        void Write(LogLevel level, string name, params object?[] arguments)
        {
            // The level check comes first, so the arguments are joined only when the event would
            // be written. Nulls join as empty text, so (1, null, 2) gives "1, , 2".
            if (logger.IsEnabled(level))
                logger.Log(level, "{Event}: {Arguments}", name, string.Join(", ", arguments));
        }

        /// <summary>
        /// Starting, RecordingChanges and result events are written at Debug.
        /// </summary>
        public void ApplyViewChangesApplied(params object?[] arguments) => Write(LogLevel.Debug, nameof(ApplyViewChangesApplied), arguments);

        /// <summary>
        /// Exceptions bypass Write and go to LogError with the exception attached, rather than as
        /// text among the arguments.
        /// </summary>
        public void ApplyViewChangesApplierException(Guid viewId, Exception e) => logger.LogError(e, "{Event}: {ViewId}", nameof(ApplyViewChangesApplierException), viewId);

        /// <summary>
        /// Rejections of every kind (precondition, persistence error, formula checking, invalid
        /// view, existing or missing column) are written at Information, one level above the
        /// progress events.
        /// </summary>
        public void ApplyViewChangesRejectedColumnAlreadyExists(params object?[] arguments) => Write(LogLevel.Information, nameof(ApplyViewChangesRejectedColumnAlreadyExists), arguments);

        public void ApplyViewChangesRejectedColumnDoesNotExist(params object?[] arguments) => Write(LogLevel.Information, nameof(ApplyViewChangesRejectedColumnDoesNotExist), arguments);

        public void ApplyViewChangesRejectedViewIsInvalid(params object?[] arguments) => Write(LogLevel.Information, nameof(ApplyViewChangesRejectedViewIsInvalid), arguments);

        public void ApplyViewChangesStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(ApplyViewChangesStarting), arguments);

        public void CreateColumnRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(CreateColumnRecordingChanges), arguments);

        public void CreateColumnRejectedFormulaCheckingBlocking(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateColumnRejectedFormulaCheckingBlocking), arguments);

        public void CreateColumnRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateColumnRejectedPersistenceError), arguments);

        public void CreateColumnRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateColumnRejectedPrecondition), arguments);

        public void CreateColumnStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(CreateColumnStarting), arguments);

        public void CreateUserViewParameterRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(CreateUserViewParameterRecordingChanges), arguments);

        public void CreateUserViewParameterRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateUserViewParameterRejectedPersistenceError), arguments);

        public void CreateUserViewParameterRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateUserViewParameterRejectedPrecondition), arguments);

        public void CreateUserViewParameterStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(CreateUserViewParameterStarting), arguments);

        public void CreateUserViewRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(CreateUserViewRecordingChanges), arguments);

        public void CreateUserViewRejectedFormulaCheckingBlocking(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateUserViewRejectedFormulaCheckingBlocking), arguments);

        public void CreateUserViewRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateUserViewRejectedPersistenceError), arguments);

        public void CreateUserViewRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(CreateUserViewRejectedPrecondition), arguments);

        public void CreateUserViewStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(CreateUserViewStarting), arguments);

        public void DeleteColumnRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteColumnRecordingChanges), arguments);

        public void DeleteColumnRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteColumnRejectedPersistenceError), arguments);

        public void DeleteColumnRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteColumnRejectedPrecondition), arguments);

        public void DeleteColumnStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteColumnStarting), arguments);

        /// <summary>
        /// Written at Debug, like the other steps of a parameter deletion.
        /// </summary>
        public void DeleteParameterDeletingViews(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteParameterDeletingViews), arguments);

        public void DeleteParameterRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteParameterRecordingChanges), arguments);

        public void DeleteParameterRejectedFormulaCheckingBlocking(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteParameterRejectedFormulaCheckingBlocking), arguments);

        public void DeleteParameterRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteParameterRejectedPersistenceError), arguments);

        public void DeleteParameterRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteParameterRejectedPrecondition), arguments);

        public void DeleteParameterStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteParameterStarting), arguments);

        public void DeleteUserViewRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteUserViewRecordingChanges), arguments);

        public void DeleteUserViewRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteUserViewRejectedPersistenceError), arguments);

        public void DeleteUserViewRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(DeleteUserViewRejectedPrecondition), arguments);

        public void DeleteUserViewStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(DeleteUserViewStarting), arguments);

        public void MoveColumnRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(MoveColumnRecordingChanges), arguments);

        public void MoveColumnRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(MoveColumnRejectedPersistenceError), arguments);

        public void MoveColumnRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(MoveColumnRejectedPrecondition), arguments);

        public void MoveColumnStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(MoveColumnStarting), arguments);

        /// <summary>
        /// The chart and pager events are all at Debug.
        /// </summary>
        public void OpenChartResult(params object?[] arguments) => Write(LogLevel.Debug, nameof(OpenChartResult), arguments);

        public void OpenChartStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(OpenChartStarting), arguments);

        public void OpenPagerStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(OpenPagerStarting), arguments);

        public void SetUserViewParameterValueRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(SetUserViewParameterValueRecordingChanges), arguments);

        public void SetUserViewParameterValueRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(SetUserViewParameterValueRejectedPersistenceError), arguments);

        public void SetUserViewParameterValueRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(SetUserViewParameterValueRejectedPrecondition), arguments);

        public void SetUserViewParameterValueStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(SetUserViewParameterValueStarting), arguments);

        public void SetViewAlertingByDefaultRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(SetViewAlertingByDefaultRecordingChanges), arguments);

        public void SetViewAlertingByDefaultRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(SetViewAlertingByDefaultRejectedPersistenceError), arguments);

        public void SetViewAlertingByDefaultRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(SetViewAlertingByDefaultRejectedPrecondition), arguments);

        public void SetViewAlertingByDefaultStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(SetViewAlertingByDefaultStarting), arguments);

        /// <summary>
        /// The view type and id go in as separate structured values next to the exception, so a
        /// failed view can be found by either.
        /// </summary>
        public void SystemViewInitializationFailed(string viewType, Guid viewId, Exception e) => logger.LogError(e, "{Event}: {ViewType} {ViewId}", nameof(SystemViewInitializationFailed), viewType, viewId);

        public void SystemViewInitialized(params object?[] arguments) => Write(LogLevel.Debug, nameof(SystemViewInitialized), arguments);

        /// <summary>
        /// managerType is the only argument, so the Arguments text is just the manager type.
        /// </summary>
        public void TerminatingCompleted(string managerType) => Write(LogLevel.Debug, nameof(TerminatingCompleted), managerType);

        public void TerminatingStarting(string managerType) => Write(LogLevel.Debug, nameof(TerminatingStarting), managerType);

        /// <summary>
        /// The ids are first joined with spaces, then Write joins the three values with commas, for
        /// example "FolioViewManager, 2, id1 id2".
        /// </summary>
        public void TerminatingTerminatingViews(string managerType, int viewCount, Guid[] viewIds) => Write(LogLevel.Debug, nameof(TerminatingTerminatingViews), managerType, viewCount, string.Join(" ", viewIds));

        /// <summary>
        /// Errors are logged with the exception attached and the manager type as a structured
        /// value.
        /// </summary>
        public void TerminatingViewTerminationException(string viewManagerType, Exception e) => logger.LogError(e, "{Event}: {Manager}", nameof(TerminatingViewTerminationException), viewManagerType);

        public void UpdateColumnRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateColumnRecordingChanges), arguments);

        public void UpdateColumnRejectedFormulaCheckingBlocking(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateColumnRejectedFormulaCheckingBlocking), arguments);

        public void UpdateColumnRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateColumnRejectedPersistenceError), arguments);

        public void UpdateColumnRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateColumnRejectedPrecondition), arguments);

        public void UpdateColumnStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateColumnStarting), arguments);

        public void UpdateParameterRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateParameterRecordingChanges), arguments);

        public void UpdateParameterRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateParameterRejectedPersistenceError), arguments);

        public void UpdateParameterRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateParameterRejectedPrecondition), arguments);

        public void UpdateParameterStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateParameterStarting), arguments);

        public void UpdateUserViewRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateUserViewRecordingChanges), arguments);

        public void UpdateUserViewRejectedFormulaCheckingBlocking(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateUserViewRejectedFormulaCheckingBlocking), arguments);

        public void UpdateUserViewRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateUserViewRejectedPersistenceError), arguments);

        public void UpdateUserViewRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateUserViewRejectedPrecondition), arguments);

        public void UpdateUserViewStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateUserViewStarting), arguments);

        public void UpdateViewPerspectiveOrderingRecordingChanges(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateViewPerspectiveOrderingRecordingChanges), arguments);

        public void UpdateViewPerspectiveOrderingRejectedFormulaCheckingBlocking(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateViewPerspectiveOrderingRejectedFormulaCheckingBlocking), arguments);

        public void UpdateViewPerspectiveOrderingRejectedPersistenceError(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateViewPerspectiveOrderingRejectedPersistenceError), arguments);

        public void UpdateViewPerspectiveOrderingRejectedPrecondition(params object?[] arguments) => Write(LogLevel.Information, nameof(UpdateViewPerspectiveOrderingRejectedPrecondition), arguments);

        /// <summary>
        /// Written at Debug, like the other Starting events.
        /// </summary>
        public void UpdateViewPerspectiveOrderingStarting(params object?[] arguments) => Write(LogLevel.Debug, nameof(UpdateViewPerspectiveOrderingStarting), arguments);
    }
}
