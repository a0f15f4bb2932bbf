/*
 * Keeps a live, ordered list of the entities of a folio view and builds snapshots and CSV from it.
 * EnsureLiveAsync builds the entity query on first use, subscribes to entity deletions and starts
 * two queue-processing tasks, while the query and deletion handlers only enqueue work. Every read
 * takes the entities lock and re-sorts the list by the ordering dictionary, and a change of any
 * ordering value enqueues a Reset. RefreshAsync brings columns and parameters in line with the
 * view, and TermAsync stops the queues, awaits their tasks and disposes the queries, so the next
 * EnsureLiveAsync builds them again.
 */
using System.Collections.Specialized;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public partial class FolioViewPerspective
{
    /// <summary>
    /// The ordering value of each entity of the entity query, followed as the graph changes.
    /// </summary>
    private IObservableDictionaryQuery<IDynamoEntity, IComparable>? orderingQuery;
    /// <summary>
    /// Task of the change-queue processor started in EnsureLiveAsync; TermAsync awaits it before
    /// disposing the queries.
    /// </summary>
    private Task? entityQueryCollectionChangeQueueProcessing;
    /// <summary>
    /// Task of the deletion-queue processor started in EnsureLiveAsync; TermAsync awaits it before
    /// disposing the queries.
    /// </summary>
    private Task? dynamoCoreEntityDeletedQueueProcessing;

    /// <summary>
    /// The value a formula reads for a parameter value: an entity is read by its id.
    /// </summary>
    private static object? RuntimeValueOf(IViewEntryValue value) =>
        value is ViewEntryEntityValue entity ? entity.Id : value.AsObject;

    /// <summary>
    /// Whether a value can be given to a parameter of a data type; a null value clears the parameter.
    /// </summary>
    private static bool IsOfDataType(IViewEntryValue value, DataType dataType) => value.Type switch
    {
        ViewEntryValueType.Null => true,
        ViewEntryValueType.String => dataType is DataType.SingleLineText or DataType.MultiLineText,
        ViewEntryValueType.Long => dataType is DataType.Integer,
        ViewEntryValueType.Double => dataType is DataType.Float,
        ViewEntryValueType.Decimal => dataType is DataType.Decimal,
        ViewEntryValueType.DateTime => dataType is DataType.DateTime,
        ViewEntryValueType.DateTimeRange => dataType is DataType.DateTimeRange,
        ViewEntryValueType.TimeSpan => dataType is DataType.TimeSpan,
        ViewEntryValueType.Boolean => dataType is DataType.Boolean,
        ViewEntryValueType.DataType => dataType is DataType.DataType,
        ViewEntryValueType.Guid or ViewEntryValueType.Entity => dataType is DataType.Id or DataType.Person or DataType.WorkItem or DataType.Assignment or DataType.TimeSlice or DataType.Trait or DataType.ListValue,
        _ => false
    };

    /// <summary>
    /// Moves an item to an index (kept within the list); false when the list does not hold it.
    /// </summary>
    private static bool MoveItem<T>(ObservableRangeCollection<T> items, T item, int order)
    {
        // A found item means the list holds at least one item, so the clamp range below is never
        // empty.
        var index = items.IndexOf(item);
        if (index < 0)
            return false;
        // Clamping keeps out-of-range orders legal: in a list of 4, order 10 moves to index 3 and
        // order -2 moves to index 0.
        items.Move(index, Math.Clamp(order, 0, items.Count - 1));
        return true;
    }

    /// <summary>
    /// Builds the entity query the first time it is needed, and holds the entities lock with the entities brought up
    /// to date.
    /// </summary>
    private async Task<IDisposable> EnsureLiveAsync()
    {
        // The rebuild runs under the query lock so concurrent callers cannot build the query or
        // start the processors twice.
        using (await entityQueryLock.LockAsync().ConfigureAwait(false))
            if (isEntityQueryTerminated && !IsDisposed && !((FolioView)view).IsTerminated)
            {
                // Cleared first, so a later caller that gets the lock skips the rebuild.
                isEntityQueryTerminated = false;
                RebuildCoreEntityQuery();
                dynamoCore.EntityDeleted += DynamoCoreEntityDeleted;
                entityQueryCollectionChangeQueueProcessing = ProcessEntityQueryCollectionChangeQueueAsync();
                dynamoCoreEntityDeletedQueueProcessing = ProcessDynamoCoreEntityDeletedQueueAsync();
            }
        // The caller receives this lock still held and must dispose it. It is taken after the
        // query lock is released.
        var @lock = await entitiesLock.LockAsync().ConfigureAwait(false);
        // Re-sorting on every read means callers see the order as of this moment, even while
        // queued changes are still waiting.
        ResetEntities();
        return @lock;
    }

    /// <summary>
    /// Only waits for the lock given to it; it does not build the entity query the way
    /// EnsureLiveAsync does.
    /// </summary>
    private async Task<IDisposable> EnsureLiveOrLoanedAsync(AsyncLock @lock) =>
        await @lock.LockAsync().ConfigureAwait(false);

    /// <summary>
    /// Holds a lock for the work named while it runs.
    /// </summary>
    private async Task<IDisposable> CreateLoanAsync(AsyncLock @lock, string borrower, bool isExclusive) =>
        await @lock.LockAsync().ConfigureAwait(false);

    /// <summary>
    /// Only queues the deleted entity and does no work on the graph inside the event.
    /// </summary>
    private void DynamoCoreEntityDeleted(object? sender, DynamoCoreEntityEventArgs e) =>
        dynamoCoreEntityDeletedQueue.Enqueue(e.Entity);

    /// <summary>
    /// Only queues the change and does no work on the collections inside the event.
    /// </summary>
    private void entityQuery_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) =>
        entityQueryCollectionChangeQueue.Enqueue(e);

    /// <summary>
    /// Does not insert at a position; it re-sorts the whole list, so the new entity lands where the
    /// ordering puts it.
    /// </summary>
    private void AddEntity(IDynamoEntity entity) =>
        ResetEntities();

    /// <summary>
    /// Removes the entity in place without re-sorting and returns false when the list did not hold
    /// it. EntityCount is updated either way.
    /// </summary>
    private bool RemoveEntity(IDynamoEntity entity)
    {
        var removed = entities.Remove(entity);
        EntityCount = entities.Count;
        return removed;
    }

    /// <summary>
    /// The details of the change are not used; the full list is re-sorted instead.
    /// </summary>
    private void AddRemoveReplace(NotifyCollectionChangedEventArgs args) =>
        ResetEntities();

    private void ResetEntities()
    {
        var sorted = SortedEntities();
        // Resetting only on a real difference spares observers of the list a Reset notification
        // when nothing moved.
        if (!sorted.SequenceEqual(entities))
            entities.Reset(sorted);
        EntityCount = entities.Count;
    }

    /// <summary>
    /// The entities of the query in the perspective's order (those whose ordering value faults come last).
    /// </summary>
    private IReadOnlyList<IDynamoEntity> SortedEntities() => dynamoCore.Read(() =>
    {
        // Before the query is built, or after it is torn down, the perspective has no entities.
        if (entityQuery is null)
            return (IReadOnlyList<IDynamoEntity>)[];
        if (orderingQuery is null)
            return [.. entityQuery];
        // Entities without a key sort last, then keys ascend by default comparison, and the
        // query's own index breaks ties. For example, A(3), B(no key), C(1), D(3) becomes C, A, D,
        // B.
        return [.. entityQuery.Select((entity, index) => (entity, index, key: orderingQuery.TryGetValue(entity, out var key) ? key : null))
            .OrderBy(item => item.key is null)
            .ThenBy(item => item.key, Comparer<IComparable?>.Default)
            .ThenBy(item => item.index)
            .Select(item => item.entity)];
    });

    /// <summary>
    /// Queries the entities of the view's scope that pass its predicate for this person, and their ordering values.
    /// </summary>
    private void RebuildCoreEntityQuery()
    {
        // The handler is detached before disposal so that events raised while disposing are not
        // queued.
        if (entityQuery is not null)
            entityQuery.CollectionChanged -= entityQuery_CollectionChanged;
        // Dependent queries are disposed first: the ordering is built over the entity query, and
        // the entity query over the core query.
        orderingQuery?.Dispose();
        entityQuery?.Dispose();
        coreEntityQuery?.Dispose();
        coreEntityQuery = dynamoCore.QueryEntities(((FolioView)view).EntityScope, BuildEntityPredicate());
        entityQuery = coreEntityQuery.ObserveQuery(expressionObserver);
        entityQuery.CollectionChanged += entityQuery_CollectionChanged;
        orderingQuery = RuntimeOrdering.Formula is { } ordering ? entityQuery.ObserveToDictionary(entity => entity, ordering.BuildOrderingExpression(formulaExpressionBuildingOptions, RuntimeOrdering.Descending)) : null;
        // Ordering values can change without any entity joining or leaving, so each change of the
        // dictionary queues a Reset to re-sort.
        if (orderingQuery is not null)
            orderingQuery.DictionaryChanged += (_, _) => entityQueryCollectionChangeQueue.Enqueue(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// The predicate the view's entities pass: the view's own, and for the view of a trait subject, being a trait of that
    /// subject (its scope is every trait).
    /// </summary>
    private Expression<Func<IDynamoEntity, bool>>? BuildEntityPredicate()
    {
        var predicate = view.RuntimePredicate?.BuildPredicateExpression(formulaExpressionBuildingOptions);
        if (view.Kind.Value is not TraitSubjectViewKind { TraitSubject: { } traitSubject })
            return predicate;
        // The predicate's own parameter is reused so its body stays bound to the lambda's
        // parameter; a fresh one is made only when there is no predicate.
        var entity = predicate?.Parameters[0] ?? Expression.Parameter(typeof(IDynamoEntity), "entity");
        // GetMethod finds the method by name alone, so an overload of IsTraitOfSubject would make
        // this lookup ambiguous.
        Expression isOfSubject = Expression.Call(typeof(FolioViewPerspective).GetMethod(nameof(IsTraitOfSubject), BindingFlags.NonPublic | BindingFlags.Static)!, entity, Expression.Constant(traitSubject, typeof(ITraitSubject)));
        // The subject test comes first in AndAlso, so the view's predicate runs only on traits of
        // the subject.
        return Expression.Lambda<Func<IDynamoEntity, bool>>(predicate is null ? isOfSubject : Expression.AndAlso(isOfSubject, predicate.Body), entity);
    }

    /// <summary>
    /// Entities that are not traits fail. A built-in subject matches when its entity interface is
    /// the trait's subject type, and a trait subject matches on the same trait id.
    /// </summary>
    private static bool IsTraitOfSubject(IDynamoEntity entity, ITraitSubject traitSubject) =>
        entity is IDynamoTrait trait && trait.Subject.Match(type => traitSubject is BuiltInTraitSubject builtIn && RuntimeFormulaIntrinsicValue.GetEntityInterface(builtIn.BuiltInType) == type, subjectTrait => traitSubject is TraitTraitSubject listTrait && listTrait.TraitId == subjectTrait.Id);

    /// <summary>
    /// Follows a change of the view's columns, parameters or predicate.
    /// </summary>
    internal async Task RefreshAsync()
    {
        using (await orderedColumnsLock.LockAsync().ConfigureAwait(false))
        {
            // Columns the view has dropped are removed, and new ones are appended, so columns
            // already present keep their order.
            foreach (var column in orderedColumns.Where(column => !view.Columns.ContainsKey(column.Id)).ToList())
                orderedColumns.Remove(column);
            orderedColumns.AddRange(view.Columns.Values.Where(column => !orderedColumns.Contains(column)).ToList());
        }
        using (await parameterValuesLock.LockAsync().ConfigureAwait(false))
        {
            // A dropped parameter loses both its runtime value and its stored value.
            foreach (var parameterId in runtimeParameterValues.Keys.Where(parameterId => !view.Parameters.ContainsKey(parameterId)).ToList())
            {
                runtimeParameterValues.Remove(parameterId);
                parameterValues.Remove(parameterId);
            }
            // A new parameter starts with no value.
            foreach (var parameter in view.Parameters.Values.Where(parameter => !runtimeParameterValues.ContainsKey(parameter.Id)))
                runtimeParameterValues[parameter.Id] = null;
        }
        // A query that is not live is left alone, because the next EnsureLiveAsync builds it from
        // the current view.
        if (!isEntityQueryTerminated)
            await RebuildEntityQueryAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Stops following the graph.
    /// </summary>
    private async Task TermAsync()
    {
        // The termination signals are set and the handler is detached before the processors are
        // awaited, so their tasks can finish.
        entityQueryCollectionChangeQueueTerminated.Set();
        dynamoCoreEntityDeletedQueueTerminated.Set();
        dynamoCore.EntityDeleted -= DynamoCoreEntityDeleted;
        if (entityQueryCollectionChangeQueueProcessing is not null)
            await entityQueryCollectionChangeQueueProcessing.ConfigureAwait(false);
        if (dynamoCoreEntityDeletedQueueProcessing is not null)
            await dynamoCoreEntityDeletedQueueProcessing.ConfigureAwait(false);
        using (await entityQueryLock.LockAsync().ConfigureAwait(false))
        {
            // Setting this lets a later EnsureLiveAsync build the query again.
            isEntityQueryTerminated = true;
            if (entityQuery is not null)
                entityQuery.CollectionChanged -= entityQuery_CollectionChanged;
            orderingQuery?.Dispose();
            entityQuery?.Dispose();
            coreEntityQuery?.Dispose();
            (orderingQuery, entityQuery, coreEntityQuery) = (null, null, null);
        }
        columnDisplaysQuery.Dispose();
        folioOrderedColumnsQuery.Dispose();
    }

    protected override bool Dispose(bool disposing)
    {
        // Blocks the disposing thread until the queues have stopped and the queries are disposed.
        if (disposing)
            TermAsync().Wait();
        return true;
    }

    /// <inheritdoc/>
    public void ApplyOrdering(IRuntimeFormulaNode formula, bool descending)
    {
        // A null formula is stored as a null ordering. The ordering is only stored here; it takes
        // effect when the query is rebuilt.
        Ordering = (formula is null ? null! : runtimeFormulaTranscoder.Dematerialize(formula), descending);
        RuntimeOrdering = (formula!, descending);
    }

    /// <inheritdoc/>
    public async Task<IReadOnlyList<IDynamoEntity>> GetEntitiesAsync()
    {
        // Copies the list while the entities lock is held, so the caller gets a list that later
        // changes do not affect.
        using (await EnsureLiveAsync().ConfigureAwait(false))
            return [.. entities];
    }

    /// <inheritdoc/>
    public async Task<IReadOnlyList<Guid>> GetEntityIdsAsync() =>
        [.. (await GetEntitiesAsync().ConfigureAwait(false)).Select(entity => entity.Id)];

    /// <inheritdoc/>
    public async Task<ViewPerspectiveSnapshot> GetSnapshotAsync(IReadOnlyCollection<Guid> entityIds)
    {
        // Rows follow the perspective's order, not the order of the ids. Duplicate ids count once,
        // and ids not in the view are dropped.
        var included = entityIds.ToHashSet();
        var rowEntities = (await GetEntitiesAsync().ConfigureAwait(false)).Where(entity => included.Contains(entity.Id)).ToList();
        using (await orderedColumnsLock.LockAsync().ConfigureAwait(false))
        {
            // Only folio view columns become snapshot columns.
            var columns = orderedColumns.OfType<IFolioViewColumn>().ToList();
            return new()
            {
                Columns = [.. columns.Select(column => new ViewPerspectiveSnapshotColumn { Id = column.Id, Name = column.Name })],
                Rows = [.. rowEntities.Select(entity => new ViewPerspectiveSnapshotRow
                {
                    EntityId = entity.Id,
                    Values = [.. columns.Select(column =>
                    {
                        // Each cell value is built for a single read and disposed right after.
                        using var value = new FolioViewEntryValue(dynamoCore, expressionObserver, entity, column.RuntimeDisplay, formulaExpressionBuildingOptions, selectionPerspectives);
                        return value.Value;
                    })]
                })]
            };
        }
    }

    /// <inheritdoc/>
    public async Task WriteCsvAsync(TextWriter writer) =>
        await ViewCsv.WriteAsync(writer, await GetSnapshotAsync(await GetEntityIdsAsync().ConfigureAwait(false)).ConfigureAwait(false)).ConfigureAwait(false);
}
