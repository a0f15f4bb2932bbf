/*
 * Keeps one person's perspective on a folio view: that person's column order, ordering formula,
 * parameter values, chart and alerting choice, plus a live collection of the view's entities. The
 * constructor seeds this state from a stored snapshot and then starts InitializeAsync. When
 * another perspective of the same view is open, InitializeAsync copies its ordering, parameter
 * values and chart, and it then makes the entity query live. Setters write through IDataStore, and
 * changes to ordering or parameter values rebuild the entity query. Entity changes pass through
 * two producer-consumer queues, and their loops apply them to the entities collection under
 * entitiesLock. Where both are taken, orderingLock is acquired before orderedColumnsLock.
 */
using Autofac;
using Epiforge.Extensions.Collections;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public partial class FolioViewPerspective : SyncDisposable, IFolioViewPerspective
{
    /// <summary>
    /// Built once per class, so every change notification for these properties reuses the same
    /// event-args instance.
    /// </summary>
    private static readonly PropertyChangedEventArgs chartPropertyChangedEventArgs = new(nameof(Chart));
    private static readonly PropertyChangingEventArgs chartPropertyChangingEventArgs = new(nameof(Chart));
    private static readonly PropertyChangedEventArgs entityCountPropertyChangedEventArgs = new(nameof(EntityCount));
    private static readonly PropertyChangingEventArgs entityCountPropertyChangingEventArgs = new(nameof(EntityCount));
    private static readonly PropertyChangedEventArgs isAlertingPropertyChangedEventArgs = new(nameof(IsAlerting));
    private static readonly PropertyChangingEventArgs isAlertingPropertyChangingEventArgs = new(nameof(IsAlerting));
    private static readonly PropertyChangedEventArgs orderingPropertyChangedEventArgs = new(nameof(Ordering));
    private static readonly PropertyChangingEventArgs orderingPropertyChangingEventArgs = new(nameof(Ordering));
    private static readonly PropertyChangedEventArgs runtimeOrderingPropertyChangedEventArgs = new(nameof(RuntimeOrdering));
    private static readonly PropertyChangingEventArgs runtimeOrderingPropertyChangingEventArgs = new(nameof(RuntimeOrdering));
    /// <summary>
    /// An expression tree rather than a delegate so ObserveSelect can watch it, which keeps each
    /// column's (Id, RuntimeDisplay) pair up to date as columns change.
    /// </summary>
    private static readonly Expression<Func<IFolioViewColumn, KeyValuePair<Guid, IRuntimeFormulaNode>>> selectColumnDisplay = folioOrderedColumn =>
        new(folioOrderedColumn.Id, folioOrderedColumn.RuntimeDisplay);

    /// <summary>
    /// The person's explicit alerting choice; null means no choice was made, in which case the
    /// constructor falls back to the view's default.
    /// </summary>
    private bool? alertingChoice;
    private bool areEntityLabelsUsed;
    private readonly AsyncLock alertingLock = new();
    private ChartDefinition? chart;
    /// <summary>
    /// A record-typed definition compared by value, so setting an equal chart raises no change
    /// events.
    /// </summary>
    public ChartDefinition? Chart
    {
        get => chart;
        private set
        {
            if (value == chart)
                return;
            OnPropertyChanging(chartPropertyChangingEventArgs);
            chart = value;
            OnPropertyChanged(chartPropertyChangedEventArgs);
        }
    }
    private readonly AsyncLock chartLock = new();
    private readonly ICollectionObserver collectionObserver;
    /// <summary>
    /// A snapshot array that is replaced as a whole on each change of columnDisplaysQuery, so a
    /// reader holding the old list never sees it change under it.
    /// </summary>
    private IReadOnlyList<KeyValuePair<Guid, IRuntimeFormulaNode>> columnDisplays = Array.Empty<KeyValuePair<Guid, IRuntimeFormulaNode>>();
    public IReadOnlyList<KeyValuePair<Guid, IRuntimeFormulaNode>> ColumnDisplays => columnDisplays;
    private readonly IObservableCollectionQuery<KeyValuePair<Guid, IRuntimeFormulaNode>> columnDisplaysQuery;
    private IDynamoEntityQuery? coreEntityQuery;
    private readonly IDataStore dataStore;
    private readonly IDynamoCore dynamoCore;
    /// <summary>
    /// Entities reported deleted by the core; ProcessDynamoCoreEntityDeletedQueueAsync drains it
    /// until the matching terminated event is set.
    /// </summary>
    private readonly AsyncProducerConsumerQueue<IDynamoEntity> dynamoCoreEntityDeletedQueue = new();
    private readonly Dictionary<IEntityScope, (IFolioViewPerspective SelectionPerspective, IObservableDictionaryQuery<Guid, IRuntimeFormulaNode> LabelDisplayQuery, IRuntimeFormulaNode LabelDisplay)> entityLabelSources = [];
    private readonly Lock entityLabelSourcesGate = new();
    private readonly AsyncManualResetEvent dynamoCoreEntityDeletedQueueTerminated = new(false);
    private readonly ObservableRangeCollection<IDynamoEntity> entities = [];
    private readonly AsyncLock entitiesLock = new();
    public ReadOnlyObservableCollection<IDynamoEntity> Entities { get; }
    private int entityCount;
    public int EntityCount
    {
        get => entityCount;
        private set
        {
            if (value == entityCount)
                return;
            OnPropertyChanging(entityCountPropertyChangingEventArgs);
            entityCount = value;
            OnPropertyChanged(entityCountPropertyChangedEventArgs);
        }
    }
    private IObservableCollectionQuery<IDynamoEntity>? entityQuery;
    /// <summary>
    /// Holds either an IDynamoEntity to add or a NotifyCollectionChangedEventArgs to apply;
    /// ProcessEntityQueryCollectionChangeQueueAsync tells them apart by type.
    /// </summary>
    private readonly AsyncProducerConsumerQueue<object> entityQueryCollectionChangeQueue = new();
    private readonly AsyncManualResetEvent entityQueryCollectionChangeQueueTerminated = new(false);
    private readonly AsyncLock entityQueryLock = new();
    /// <summary>
    /// Starts true, because no entity query exists until the perspective is made live.
    /// </summary>
    private bool isEntityQueryTerminated;
    private readonly IExpressionObserver expressionObserver;
    private readonly IObservableCollectionQuery<IFolioViewColumn> folioOrderedColumnsQuery;
    /// <summary>
    /// The stored ordering formula, and below it the runtime form materialized from it; either
    /// formula is null when there is no ordering.
    /// </summary>
    private (IFormulaNode Formula, bool Descending) formulaOrdering;
    private readonly FormulaExpressionBuildingOptions formulaExpressionBuildingOptions;
    public FormulaExpressionBuildingOptions FormulaExpressionBuildingOptions => formulaExpressionBuildingOptions;
    public Guid Id { get; private set; }
    public Task Initialization { get; }
    private bool isAlerting;
    public bool IsAlerting
    {
        get => isAlerting;
        private set
        {
            if (value == isAlerting)
                return;
            OnPropertyChanging(isAlertingPropertyChangingEventArgs);
            isAlerting = value;
            OnPropertyChanged(isAlertingPropertyChangedEventArgs);
        }
    }
    private readonly ILifetimeScope lifetimeScope;
    private readonly ObservableRangeCollection<IViewColumn> orderedColumns = [];
    private readonly AsyncLock orderedColumnsLock = new();
    private readonly ClientListMirror<IViewColumn> orderedColumnsMirror;
    private readonly IObservableCollectionQuery<IViewColumn> orderedColumnsQuery;
    private (IRuntimeFormulaNode Formula, bool Descending) ordering;
    private readonly AsyncLock orderingLock = new();
    public ReadOnlyObservableCollection<IViewColumn> OrderedColumns { get; }
    public (IFormulaNode Formula, bool Descending) Ordering
    {
        get => formulaOrdering;
        private set
        {
            if (Equals(value, formulaOrdering))
                return;
            OnPropertyChanging(orderingPropertyChangingEventArgs);
            formulaOrdering = value;
            OnPropertyChanged(orderingPropertyChangedEventArgs);
        }
    }
    public ReadOnlyObservableCollection<IViewColumn> RuntimeOrderedColumns { get; }
    public (IRuntimeFormulaNode Formula, bool Descending) RuntimeOrdering
    {
        get => ordering;
        private set
        {
            if (Equals(value, ordering))
                return;
            OnPropertyChanging(runtimeOrderingPropertyChangingEventArgs);
            ordering = value;
            OnPropertyChanged(runtimeOrderingPropertyChangedEventArgs);
        }
    }
    private readonly ObservableDictionary<Guid, IViewEntryValue> parameterValues = [];
    private readonly AsyncLock parameterValuesLock = new();
    private readonly ClientDictionaryMirror<Guid, IViewEntryValue> parameterValuesMirror;
    public ReadOnlyObservableRangeDictionary<Guid, IViewEntryValue> ParameterValues { get; }
    public Guid PerspectivePersonId { get; }
    private readonly ObservableDictionary<Guid, string> predicateFaults = [];
    private readonly ClientDictionaryMirror<Guid, string> predicateFaultsMirror;
    public ReadOnlyObservableRangeDictionary<Guid, string> PredicateFaults { get; }
    private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    private readonly ObservableDictionary<Guid, object?> runtimeParameterValues = [];
    private readonly ReadOnlyObservableRangeDictionary<Guid, object?> runtimeParameterValuesReadOnly;
    private IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives = ImmutableDictionary<IEntityScope, IFolioViewPerspective>.Empty;
    public IView View => view;
    private readonly IFolioView view;

    /// <summary>
    /// Only seeds state from the snapshot and starts InitializeAsync; callers await Initialization
    /// before they rely on the copied ordering, parameters or live entities.
    /// </summary>
    internal FolioViewPerspective(IView view, Guid perspectivePersonId, WorkspaceSnapshotViewPerspective model, bool? alertingChoice, ILifetimeScope lifetimeScope, IDataStore dataStore, IDynamoCore dynamoCore, IExpressionObserver expressionObserver, IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
    {
        this.lifetimeScope = lifetimeScope;
        this.view = (IFolioView)view;
        Id = model.Id;
        PerspectivePersonId = perspectivePersonId;
        // The view's columns come in the order the person gave them; those the person never
        // ordered follow in the view's order.
        orderedColumns.Reset(view.Columns.Values.OrderBy(column => model.OrderedColumnIds.ToList().IndexOf(column.Id) is var index and >= 0 ? index : int.MaxValue));
        RuntimeOrderedColumns = orderedColumns.AsReadOnly();
        // Both public column lists are the same read-only wrapper over orderedColumns.
        OrderedColumns = RuntimeOrderedColumns;
        orderedColumnsMirror = new ClientListMirror<IViewColumn>(orderedColumns, null);
        Ordering = (model.OrderingFormula!, model.OrderingDescending);
        // A null stored formula gives a null runtime formula, so both orderings are empty
        // together.
        RuntimeOrdering = (Ordering.Formula is null ? null! : runtimeFormulaTranscoder.Materialize(Ordering.Formula), Ordering.Descending);
        this.dataStore = dataStore;
        this.dynamoCore = dynamoCore;
        entities.Engage();
        Entities = entities.AsReadOnly();
        isEntityQueryTerminated = true;
        this.expressionObserver = expressionObserver;
        folioOrderedColumnsQuery = orderedColumns.ObserveQuery(expressionObserver).ObserveCast<IFolioViewColumn>();
        columnDisplaysQuery = folioOrderedColumnsQuery.ObserveSelect(selectColumnDisplay);
        // Filled once here and then refreshed by the handler below, which raises
        // ColumnDisplaysChanged after each replacement.
        columnDisplays = [.. columnDisplaysQuery];
        columnDisplaysQuery.CollectionChanged += (_, _) =>
        {
            columnDisplays = [.. columnDisplaysQuery];
            ColumnDisplaysChanged?.Invoke(this, EventArgs.Empty);
        };
        // Formulas built with these options are given runtimeParameterValues in read-only form
        // together with the person looked up by Id, and the loops below fill
        // runtimeParameterValues.
        formulaExpressionBuildingOptions = new(runtimeParameterValues.AsReadOnly(), dynamoCore.TryGetPerson(perspectivePersonId));
        runtimeParameterValuesReadOnly = new(runtimeParameterValues);
        parameterValuesMirror = new ClientDictionaryMirror<Guid, IViewEntryValue>(parameterValues, null);
        ParameterValues = parameterValues.AsReadOnly();
        predicateFaultsMirror = new ClientDictionaryMirror<Guid, string>(predicateFaults, null);
        PredicateFaults = predicateFaults.AsReadOnly();
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        collectionObserver = new CollectionObserver(expressionObserver);
        // Each parameter of the view has a value, null until the person sets one.
        foreach (var parameter in view.Parameters.Values)
            runtimeParameterValues[parameter.Id] = null;
        // Stored values override the nulls above, and each is also converted to its runtime form
        // so the two dictionaries stay in step.
        foreach (var (parameterId, value) in model.ParameterValues)
        {
            parameterValues[parameterId] = value;
            runtimeParameterValues[parameterId] = RuntimeValueOf(value);
        }
        // Chart and isAlerting are assigned to their fields directly, so construction raises no
        // property-change events.
        chart = model.Chart;
        this.alertingChoice = alertingChoice;
        isAlerting = alertingChoice ?? view.IsAlertingByDefault;
        // Started here and exposed so callers can await the copying from another perspective and
        // the first live query.
        Initialization = InitializeAsync();
    }

    public event EventHandler? ColumnDisplaysChanged;

    /// <summary>
    /// Locks the other perspective's ordering and then its ordered columns, the same order
    /// SaveOrderedColumnsAsync uses for its own locks, and holds both while copying from it.
    /// </summary>
    private async Task InitializeAsync()
    {
        IFolioViewPerspective? anotherPerspective = ((FolioView)view).GetAnyOtherPerspective(this);
        if (anotherPerspective is not null)
            using (await anotherPerspective.LockOrderingAsync().ConfigureAwait(false))
            using (await anotherPerspective.LockOrderedColumnsAsync().ConfigureAwait(false))
                await InitializeWhileOrderedColumnsAreLockedAsync(anotherPerspective, anotherPerspective.Ordering).ConfigureAwait(false);
        // Live from the start, so the entity count is right before any pager opens.
        (await EnsureLiveAsync().ConfigureAwait(false)).Dispose();
    }

    /// <summary>
    /// Copies ordering, then parameter values, then the chart, each under this perspective's own
    /// lock; values already seeded from the snapshot are overwritten only where the other
    /// perspective has an entry.
    /// </summary>
    private async Task InitializeWhileOrderedColumnsAreLockedAsync(IFolioViewPerspective anotherPerspective, (IFormulaNode Formula, bool Descending) anotherPerspectiveOrdering)
    {
        using (await orderingLock.LockAsync().ConfigureAwait(false))
        {
            Ordering = anotherPerspectiveOrdering;
            // As in the constructor, a null formula yields a null runtime formula.
            RuntimeOrdering = (anotherPerspectiveOrdering.Formula is null ? null! : runtimeFormulaTranscoder.Materialize(anotherPerspectiveOrdering.Formula), anotherPerspectiveOrdering.Descending);
        }
        using (await parameterValuesLock.LockAsync().ConfigureAwait(false))
            foreach (KeyValuePair<Guid, IViewEntryValue> parameterValue in anotherPerspective.ParameterValues)
            {
                parameterValues[parameterValue.Key] = parameterValue.Value;
                // Both the stored value and its runtime form are set, as in the constructor, so
                // formulas see the copied values.
                runtimeParameterValues[parameterValue.Key] = RuntimeValueOf(parameterValue.Value);
            }
        // The chart is copied and stored under this perspective's Id rather than shared. This cast
        // requires the other perspective to be a FolioViewPerspective.
        if (((FolioViewPerspective)anotherPerspective).Chart is ChartDefinition other)
            using (await chartLock.LockAsync().ConfigureAwait(false))
                await dataStore.UpdateViewPerspectiveChartAsync(Id, Chart = other with { }).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the held lock; disposing the result releases it. The Nito AsyncLock is not
    /// reentrant, so a caller already holding it must not call this again.
    /// </summary>
    public async Task<IDisposable> LockOrderedColumnsAsync()
    {
        return await orderedColumnsLock.LockAsync().ConfigureAwait(false);
    }

    public async Task<IDisposable> LockOrderingAsync()
    {
        return await orderingLock.LockAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Returns false without saving when the column is not among the ordered columns; otherwise it
    /// saves the whole new order.
    /// </summary>
    public async Task<bool> MoveColumnAsync(IViewColumn column, int order)
    {
        if (column is null)
            throw new ArgumentNullException(nameof(column));
        // A column the perspective does not show cannot be moved.
        using (await LockOrderedColumnsAsync().ConfigureAwait(false))
            if (MoveItem(orderedColumns, column, order) is false)
                return false;
        // Called after the column lock is released because SaveOrderedColumnsAsync takes
        // orderedColumnsLock itself, and awaiting it while still held would never complete.
        await SaveOrderedColumnsAsync().ConfigureAwait(false);
        return true;
    }

    /// <summary>
    /// Subscribes under entitiesLock once the query is live, so the handler is attached between
    /// entity changes rather than during one.
    /// </summary>
    public async Task ObserveEntitiesAsync(NotifyCollectionChangedEventHandler handler)
    {
        if (handler is null)
            throw new ArgumentNullException(nameof(handler));
        using (await EnsureLiveOrLoanedAsync(entitiesLock).ConfigureAwait(false))
            entities.CollectionChanged += handler;
    }

    /// <summary>
    /// Watches only the first ordered column; the Take(1) query is disposed along with the returned
    /// dictionary query, and no columns gives an empty dictionary.
    /// </summary>
    public IObservableDictionaryQuery<TKey, TValue> ObserveFirstOrderedColumnToDictionary<TKey, TValue>(Expression<Func<IFolioViewColumn, TKey>> keySelector, Expression<Func<IFolioViewColumn, TValue>> valueSelector) =>
        folioOrderedColumnsQuery.ObserveTake(1).DisposeWhenDependentDisposed(firstColumnQuery => firstColumnQuery.ObserveToDictionary(keySelector, valueSelector));

    public IObservableDictionaryQuery<TKey, TValue> ObserveOrderedColumnsToDictionary<TKey, TValue>(Expression<Func<IFolioViewColumn, TKey>> keySelector, Expression<Func<IFolioViewColumn, TValue>> valueSelector) =>
        folioOrderedColumnsQuery.ObserveToDictionary(keySelector, valueSelector);

    /// <summary>
    /// Opens the chart with no selection perspectives.
    /// </summary>
    public Task<IChart> OpenChartAsync(ChartDefinition definition) =>
        OpenChartAsync(definition, ImmutableDictionary<IEntityScope, IFolioViewPerspective>.Empty);

    /// <summary>
    /// Resolves a FolioChart from a new lifetime scope made for this definition and returns it only
    /// after its Opened task completes, so a failure while opening surfaces here.
    /// </summary>
    public async Task<IChart> OpenChartAsync(ChartDefinition definition, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives)
    {
        if (definition is null)
            throw new ArgumentNullException(nameof(definition));
        if (selectionPerspectives is null)
            throw new ArgumentNullException(nameof(selectionPerspectives));
        // The chart reads the entities, so the entity query is made live first.
        (await EnsureLiveAsync().ConfigureAwait(false)).Dispose();
        // Each chart gets a child lifetime scope holding its definition, and the chart is built
        // from that scope's factory.
        FolioChart chart = lifetimeScope.Resolve<Func<ChartDefinition, ILifetimeScope>>()(definition).Resolve<FolioChart.Factory>()(this, selectionPerspectives, definition);
        await chart.Opened.ConfigureAwait(false);
        return chart;
    }

    public Task<IViewPerspectivePager> OpenPagerAsync(bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination) =>
        OpenPagerAsync(isFirstColumnOnly, pagination, ImmutableDictionary<IEntityScope, IFolioViewPerspective>.Empty);

    /// <summary>
    /// Throws if the view is terminated or disposed before any lock is taken.
    /// </summary>
    public async Task<IViewPerspectivePager> OpenPagerAsync(bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives)
    {
        if (selectionPerspectives is null)
            throw new ArgumentNullException(nameof(selectionPerspectives));
        ((FolioView)view!).ThrowIfTerminatedOrDisposed();
        // Keeps the perspective live and the column order fixed while the pager is created from
        // this perspective.
        using (await EnsureLiveAsync().ConfigureAwait(false))
        using (await LockOrderedColumnsAsync().ConfigureAwait(false))
        {
            return lifetimeScope.Resolve<FolioViewPerspectivePager.Factory>()(this, isFirstColumnOnly, pagination, selectionPerspectives);
        }
    }

    /// <summary>
    /// Runs until the terminated event is set; each pass races the next dequeue against that event
    /// and stops as soon as the event wins.
    /// </summary>
    private async Task ProcessDynamoCoreEntityDeletedQueueAsync()
    {
        while (!dynamoCoreEntityDeletedQueueTerminated.IsSet)
        {
            Task<IDynamoEntity> dequeueTask = dynamoCoreEntityDeletedQueue.DequeueAsync();
            if (dequeueTask != await Task.WhenAny(dequeueTask, dynamoCoreEntityDeletedQueueTerminated.WaitAsync()).ConfigureAwait(false))
                break;
            // The entity is removed under entitiesLock; the result of RemoveEntity is discarded,
            // so a deleted entity not in the list is simply skipped.
            IDynamoEntity entity = await dequeueTask.ConfigureAwait(false);
            using (await entitiesLock.LockAsync().ConfigureAwait(false))
                _ = RemoveEntity(entity);
        }
    }

    /// <summary>
    /// Applies queued changes one at a time, in arrival order, each under entitiesLock.
    /// </summary>
    private async Task ProcessEntityQueryCollectionChangeQueueAsync()
    {
        while (!entityQueryCollectionChangeQueueTerminated.IsSet)
        {
            Task<object> dequeueTask = entityQueryCollectionChangeQueue.DequeueAsync();
            if (dequeueTask != await Task.WhenAny(dequeueTask, entityQueryCollectionChangeQueueTerminated.WaitAsync()).ConfigureAwait(false))
                break;
            object item = await dequeueTask.ConfigureAwait(false);
            // A bare entity is added on its own through AddEntity.
            if (item is IDynamoEntity itemEntity)
            {
                using (await EnsureLiveOrLoanedAsync(entitiesLock).ConfigureAwait(false))
                    AddEntity(itemEntity);
                continue;
            }
            NotifyCollectionChangedEventArgs args = (NotifyCollectionChangedEventArgs)item;
            // A Reset replaces the whole list with SortedEntities, which is how a rebuilt query's
            // contents arrive.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                using (await EnsureLiveOrLoanedAsync(entitiesLock).ConfigureAwait(false))
                    entities.Reset(SortedEntities());
                continue;
            }
            // Every other action, such as add, remove or replace, goes through AddRemoveReplace.
            using (await EnsureLiveOrLoanedAsync(entitiesLock).ConfigureAwait(false))
                AddRemoveReplace(args);
        }
    }

    /// <summary>
    /// Retries while the rebuild returns false: six attempts in all, with a warning after each of
    /// the first five failures and an InvalidOperationException after the sixth.
    /// </summary>
    private async Task RebuildEntityQueryAsync()
    {
        for (uint tryAgainNumber = 0; !await RebuildEntityQueryLabeledByCurrentSourcesAsync().ConfigureAwait(false); ++tryAgainNumber)
        {
            if (tryAgainNumber < 5)
                Trace.TraceWarning($"{nameof(RebuildEntityQueryAsync)} attempt {tryAgainNumber + 1} to reestablish entity labels failed because they changed during the last attempt. Trying again...");
            else
                throw new InvalidOperationException($"{nameof(RebuildEntityQueryAsync)} was unable to apply a consistent set of entity labels five times, indicating that at least one {nameof(IRuntimeFormulaNode)} continuously updates.");
        }
    }

    /// <summary>
    /// Returns true once a new query is in place and a Reset is queued; it returns false only when
    /// an exception is caught, so RebuildEntityQueryAsync also retries after errors.
    /// </summary>
    private async Task<bool> RebuildEntityQueryLabeledByCurrentSourcesAsync()
    {
        // Holds a loan on orderedColumnsLock for the whole rebuild, so the column order cannot
        // change between building the query and queuing its Reset.
        using (await CreateLoanAsync(orderedColumnsLock, nameof(RebuildEntityQueryLabeledByCurrentSourcesAsync), true).ConfigureAwait(false))
        {
            areEntityLabelsUsed = false;
            try
            {
                // Builds the new core query before the entity query handler is detached and
                // reattached below.
                RebuildCoreEntityQuery();
                if (entityQuery is not null)
                    entityQuery.CollectionChanged -= entityQuery_CollectionChanged;
                // The handler is detached while the list is cleared on the thread pool, so no
                // query change can land between the clear and the Reset queued below.
                await Task.Run(() => entities.Clear()).ConfigureAwait(false);
                if (entityQuery is not null)
                    entityQuery.CollectionChanged += entityQuery_CollectionChanged;
                // The new query's entities are read in only after the clear, which would otherwise wipe them.
                entityQueryCollectionChangeQueue.Enqueue(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return true;
            }
            catch (Exception ex)
            {
                // Cancellation and disposal fail the rebuild silently; any other exception is
                // traced as an internal error.
                if (ex is not OperationCanceledException and not ObjectDisposedException)
                    Trace.TraceError($"Internal error while rebuilding entity query: {ex}");
            }
            return false;
        }
    }

    /// <summary>
    /// Takes orderingLock before orderedColumnsLock, the order UpdateOrderingAsync and
    /// InitializeAsync also use, and writes the full list of column Ids.
    /// </summary>
    private async Task SaveOrderedColumnsAsync()
    {
        using (await LockOrderingAsync().ConfigureAwait(false))
        using (await orderedColumnsLock.LockAsync().ConfigureAwait(false))
        {
            await dataStore.UpdateViewPerspectiveColumnOrderAsync(Id, [.. orderedColumns.Select(column => column.Id)]).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Passing null clears the choice; after that IsAlerting becomes false rather than the view's
    /// default.
    /// </summary>
    public async Task SetAlertingAsync(bool? isAlerting)
    {
        // Comparing with the stored choice means that only repeating that same choice returns
        // early, leaving the stored choice unchanged.
        if (isAlerting == alertingChoice)
            return;
        // The store is written first, so if the write throws, the in-memory choice and IsAlerting
        // keep their old values.
        using (await alertingLock.LockAsync().ConfigureAwait(false))
        {
            await dataStore.SetPersonViewAlertingAsync(PerspectivePersonId, View.Id, isAlerting).ConfigureAwait(false);
            alertingChoice = isAlerting;
            IsAlerting = isAlerting ?? false;
        }
    }

    /// <summary>
    /// The equality check runs before the lock is taken.
    /// </summary>
    public async Task SetChartAsync(ChartDefinition chart)
    {
        if (chart == Chart)
            return;
        using (await chartLock.LockAsync().ConfigureAwait(false))
        {
            // Set in memory before the store write, so change events fire first and a failed write
            // leaves the new chart in memory.
            Chart = chart;
            // The store writes the chart under this perspective, or null when the chart is cleared.
            await dataStore.UpdateViewPerspectiveChartAsync(Id, Chart).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns false when the value has the same runtime form as the current one, and otherwise
    /// returns the result of rebuilding the entity query.
    /// </summary>
    public async Task<bool> SetParameterValueAsync(IViewParameter parameter, IViewEntryValue value)
    {
        if (parameter is null)
            throw new ArgumentNullException(nameof(parameter));
        if (!object.ReferenceEquals(parameter.View, View))
            throw new ArgumentException($"{nameof(parameter)} is not for the current perspective.");
        if (value is null)
            throw new ArgumentNullException(nameof(value));
        // Checked before any lock is taken, so a wrong type throws without touching stored or
        // in-memory state.
        if (!IsOfDataType(value, parameter.DataType))
            throw new ArgumentException("Incorrect value type.");
        using (await parameterValuesLock.LockAsync().ConfigureAwait(false))
        {
            object? runtimeValue = RuntimeValueOf(value);
            // Compares runtime forms rather than entries, so two different entries that convert to
            // the same runtime value count as no change.
            if (parameterValues.TryGetValue(parameter.Id, out IViewEntryValue? originalParameterValue) && Equals(runtimeValue, RuntimeValueOf(originalParameterValue)))
                return false;
            // Stored first; if the write throws, neither dictionary nor the fault list is changed.
            await dataStore.SetUserViewParameterValueAsync(View.Id, PerspectivePersonId, parameter.Id, value).ConfigureAwait(false);
            parameterValues[parameter.Id] = value;
            runtimeParameterValues[parameter.Id] = runtimeValue;
            // Any fault recorded for this parameter is dropped, since it belonged to the old
            // value.
            _ = predicateFaults.Remove(parameter.Id);
            return await RebuildEntityQueryLabeledByCurrentSourcesAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Keeps the perspective live while the view forgets it on the thread pool, then terminates.
    /// </summary>
    public async ValueTask TerminateAsync()
    {
        using (await EnsureLiveAsync().ConfigureAwait(false))
            await Task.Run(() => ((FolioView)view).ForgetPerspective(this));
        await TermAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true without doing anything when both formula and direction are unchanged, false
    /// when the formula fails validation, and otherwise the rebuild result.
    /// </summary>
    public async Task<bool> UpdateOrderingAsync(IFormulaNode formula, bool descending)
    {
        using (await LockOrderingAsync().ConfigureAwait(false))
        {
            if (Equals(formula, Ordering.Formula) && descending == Ordering.Descending)
                return true;
            // Faults are cleared before validation, so even a rejected formula leaves the fault
            // list empty.
            predicateFaults.Clear();
            if (formula is null)
            {
                // A null formula clears the ordering, and the runtime formula is cleared with it.
                Ordering = (null!, descending);
                RuntimeOrdering = (null!, descending);
            }
            else
            {
                // The formula is rejected, with the ordering left unchanged, if it does not check
                // against the view.
                if (!await view.IsFormulaValidAsync(formula).ConfigureAwait(false))
                    return false;
                Ordering = (formula, descending);
                RuntimeOrdering = (runtimeFormulaTranscoder.Materialize(formula), descending);
            }
            // The ordering is stored before the entity query is rebuilt.
            await dataStore.UpdateViewPerspectiveOrderingAsync(Id, Ordering.Formula, descending).ConfigureAwait(false);
            // Rebuilt while orderingLock is still held, so ordering changes cannot overlap a
            // rebuild started here.
            return await RebuildEntityQueryLabeledByCurrentSourcesAsync().ConfigureAwait(false);
        }
    }
}
