/*
 * Holds an in-memory graph of people, work items, assignments, time slices, traits, list values
 * and trait values, stored in observable id dictionaries and per-parent child collections. An
 * async reader-writer lock guards these collections. Public reads and queries take the read lock
 * only while they build a result, initialization replays change sets under the write lock with
 * events suppressed, and transactions are handed to a worker thread. Trait value changes create,
 * delete or update values, keep the reference indexes in step and raise events. A one-second
 * periodic timer drives time slice ticks until its cancellation source fires.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Microsoft.VisualStudio.Threading;
using Nito.AsyncEx;
using OneOf;
using Tachyon.Data;

namespace Tachyon.Services.Dynamo;

#pragma warning disable S101

using System.Collections.Immutable;
using Humanizer;
using Microsoft.Extensions.Logging;
using AsyncReaderWriterLock = Microsoft.VisualStudio.Threading.AsyncReaderWriterLock;

/// <summary>
/// The Dynamo core managing the entity graph, subscriptions performing live validation,
/// and transactional mutations.
/// </summary>
public partial class DynamoCore
: SyncDisposable,
  IDynamoCore,
  IEquatable<DynamoCore>
{
    /// <summary>
    /// Subject keys that each wrap an entity interface type, in the same OneOf shape used to key
    /// traitsBySubject, where a subject may be either a type or one specific trait.
    /// </summary>
    private static readonly OneOf<Type, IDynamoTrait> assignmentSubject = typeof(IDynamoAssignment);
    private static readonly OneOf<Type, IDynamoTrait> personSubject = typeof(IDynamoPerson);
    private static readonly OneOf<Type, IDynamoTrait> traitSubject = typeof(IDynamoTrait);
    private static readonly OneOf<Type, IDynamoTrait> timeSliceSubject = typeof(IDynamoTimeSlice);
    private static readonly OneOf<Type, IDynamoTrait> workItemSubject = typeof(IDynamoWorkItem);
    /// <summary>
    /// Shared expression fragments held in static fields, so every core instance uses the same
    /// expression objects.
    /// </summary>
    private static readonly Expression<Func<IDynamoAssignment, IDynamoEntity>> assignmentPersonEntity;
    private static readonly Expression<Func<IDynamoAssignment, IDynamoEntity>> assignmentWorkItemEntity;
    private static readonly Expression<Func<long, double>> integerAsFloat;
    private static readonly Expression<Func<IDynamoTimeSlice, IDynamoEntity>> timeSliceAssignmentEntity;
    private static readonly Expression<Func<IDynamoTimeSlice, IDynamoEntity>> timeSliceWorkItemEntity;
    private static readonly Expression<Func<IDynamoTraitValue, bool>> traitValueIsListValueReference;
    private static readonly Expression<Func<IDynamoTraitValue, object>> traitValueValue;
    private static readonly Expression<Func<IDynamoTraitValue, IDynamoListValue>> traitValueListValue;
    private static readonly (MethodInfo, MethodInfo)[] predicateMethodSubstitutions;

    /// <summary>
    /// Builds the live observable queries over the id dictionaries below, as QueryEntitiesById
    /// shows.
    /// </summary>
    private readonly ICollectionObserver collectionObserver;
    private readonly CompareInfo compareInfo;
    /// <summary>
    /// Scope plans cached per entity type, so that traversals for a type are not rebuilt for each
    /// query.
    /// </summary>
    private readonly IReadOnlyDictionary<Type, ScopePlan> entityScopePlans;
    private bool eventsSuppressed;
    private readonly IExpressionObserver expressionObserver;
    private int? hashCode;
    private readonly ILifetimeScope lifetimeScope;
    private readonly ILogger<DynamoCore> logger;
    /// <summary>
    /// Trait keys are held weakly by ConditionalWeakTable, so a trait that is no longer referenced
    /// elsewhere does not keep its cached plan alive.
    /// </summary>
    private readonly ConditionalWeakTable<IDynamoTrait, ScopePlan> traitScopePlans;
    private bool mutated;
    /// <summary>
    /// Guards every collection in this class: readers take the read lock, and InitializeAsync takes
    /// the write lock for its whole replay.
    /// </summary>
    protected internal readonly AsyncReaderWriterLock ReaderWriterLock;
    /// <summary>
    /// Its token is read once by TimeTrackingTimerWorkAsync, and cancelling it ends that loop.
    /// </summary>
    private readonly CancellationTokenSource timeTrackingCts;
    /// <summary>
    /// Feeds the periodic timer, so the tick interval follows this provider's clock rather than the
    /// system clock directly.
    /// </summary>
    private readonly TimeProvider timeProvider;
    private readonly Expression<Func<IDynamoAssignment, IEnumerable<IDynamoEntityAssociated>>> traverseAssignmentDown;
    private readonly Expression<Func<IDynamoAssignment, IEnumerable<IDynamoEntityAssociated>>> traverseAssignmentTraitValues;
    private readonly Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntityAssociated>>> traverseEntity;
    private readonly Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntityAssociated>>> traverseEntityTraitValues;
    private readonly Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntityAssociated>>> traverseEntityUp;
    private readonly Expression<Func<IDynamoListValue, IEnumerable<IDynamoEntityAssociated>>> traverseListValueDown;
    private readonly Expression<Func<IDynamoListValue, IEnumerable<IDynamoEntityAssociated>>> traverseListValueTraitValues;
    private readonly Expression<Func<IDynamoTimeSlice, IEnumerable<IDynamoEntityAssociated>>> traverseTimeSliceTraitValues;
    private readonly Expression<Func<IDynamoTraitValue, IEnumerable<IDynamoEntityAssociated>>> traverseTraitValueEntity;
    /// <summary>
    /// Id lookups are ObservableDictionary instances so that queries built through
    /// collectionObserver see additions and removals as they happen.
    /// </summary>
    private readonly ObservableDictionary<Guid, IDynamoAssignment> assignmentById;
    private readonly ObservableDictionary<Guid, IDynamoListValue> listValueById;
    private readonly ObservableDictionary<Guid, IDynamoPerson> personById;
    /// <summary>
    /// Not readonly and immutable, so a change replaces the whole dictionary reference instead of
    /// mutating a shared instance.
    /// </summary>
    private ImmutableDictionary<Guid, IDynamoAssignment> prospectiveAssignmentById;
    private readonly ObservableDictionary<Guid, IDynamoTimeSlice> timeSliceById;
    private readonly ObservableDictionary<Guid, IDynamoTrait> traitById;
    /// <summary>
    /// Keyed by the entity and trait pair, so there is at most one trait value for each pair, and
    /// Add below throws rather than overwrite one.
    /// </summary>
    private readonly ObservableDictionary<(IDynamoEntity, IDynamoTrait), IDynamoTraitValue> traitValueByEntityAndTrait;
    private readonly ObservableDictionary<Guid, IDynamoWorkItem> workItemById;
    /// <summary>
    /// Child indexes are plain dictionaries of observable collections, filled through AddChild and
    /// RemoveChild below.
    /// </summary>
    private readonly Dictionary<IDynamoPerson, ObservableCollection<IDynamoAssignment>> assignmentsByPerson;
    private readonly Dictionary<IDynamoWorkItem, ObservableCollection<IDynamoAssignment>> assignmentsByWorkItem;
    private readonly Dictionary<IDynamoEntity, ObservableCollection<IDynamoTraitValue>> entityTraitValuesByEntity;
    private readonly Dictionary<IDynamoTrait, ObservableCollection<IDynamoListValue>> listValuesByTrait;
    private readonly DynamoObservedLists<IDynamoEntity, IDynamoTraitValue> observedTraitValuesByEntity;
    private readonly DynamoObservedLists<(IDynamoEntity, IDynamoTrait), IDynamoEntityAssociated> observedTraitValuesByEntityAndTrait;
    private readonly Dictionary<IDynamoAssignment, ObservableCollection<IDynamoTimeSlice>> timeSlicesByAssignment;
    private readonly Dictionary<OneOf<Type, IDynamoTrait>, List<IDynamoTrait>> traitsBySubject;

    /// <summary>
    /// Occurs when a set of changes has been applied to the core entity collections.
    /// </summary>
    public event EventHandler<DynamoCoreChangeSetEventArgs>? ChangeSetApplied;
    /// <summary>
    /// Occurs when an entity has been created.
    /// </summary>
    public event EventHandler<DynamoCoreEntityEventArgs>? EntityCreated;
    /// <summary>
    /// Occurs when an entity has been deleted.
    /// </summary>
    public event EventHandler<DynamoCoreEntityEventArgs>? EntityDeleted;
    /// <summary>
    /// Occurs when a time slice's assignment has changed.
    /// </summary>
    public event EventHandler<DynamoCoreTimeSliceEventArgs>? TimeSliceAssignmentChanged;
    /// <summary>
    /// Occurs when a time slice's range has been changed.
    /// </summary>
    public event EventHandler<DynamoCoreTimeSliceEventArgs>? TimeSliceRangeChanged;
    /// <summary>
    /// Occurs when a person has been enlisted, left, or
    /// returned from scheduled time away.
    /// </summary>
    public event EventHandler<DynamoCorePersonEventArgs>? PersonAwayChanged;
    /// <summary>
    /// Occurs when a person's timing slice has been created, changed, or deleted.
    /// </summary>
    public event EventHandler<DynamoCorePersonEventArgs>? PersonTimingSliceChanged;
    /// <summary>
    /// Occurs when a scope-wide batch of time slice advancements has been completed.
    /// </summary>
    public event EventHandler<DynamoCoreTimeSlicesEventArgs>? TimingSlicesTick;
    /// <summary>
    /// Occurs when a trait value has been created.
    /// </summary>
    public event EventHandler<DynamoCoreTraitValueEventArgs>? TraitValueCreated;
    /// <summary>
    /// Occurs when a trait value has been deleted.
    /// </summary>
    public event EventHandler<DynamoCoreTraitValueEventArgs>? TraitValueDeleted;
    /// <summary>
    /// Occurs when a trait value has been updated.
    /// </summary>
    public event EventHandler<DynamoCoreTraitValueEventArgs>? TraitValueUpdated;
    /// <summary>
    /// Occurs when a set of changes has been committed successfully.
    /// </summary>
    public event EventHandler<DynamoCoreTransactionEventArgs>? TransactionApplied;
    /// <summary>
    /// Occurs when a set of changes is about to be applied.
    /// </summary>
    public event EventHandler<DynamoCoreTransactionApplyingEventArgs>? TransactionApplying;
    /// <summary>
    /// Occurs when a set of changes failed validation and was rejected.
    /// </summary>
    public event EventHandler<DynamoCoreTransactionRejectedEventArgs>? TransactionRejected;

    /// <inheritdoc/>
    public async Task ApplyTransactionAsync(DynamoTransaction transaction, CancellationToken cancellationToken) =>
        await Task.Run(() => ApplyTransactionIterative(transaction, allowRecursion: true, cancellationToken), cancellationToken).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task InitializeAsync(IReadOnlyList<IDynamoChangeSet> changeSets, CancellationToken cancellationToken)
    {
        // The write lock is held until the replay finishes. suppressEvents true means that loading
        // the initial change sets raises none of the change events.
        using var readerWriterLockHolder = await ReaderWriterLock.WriteLockAsync(cancellationToken);
        ApplyChangeSets(changeSets, suppressEvents: true);
    }
    /// <inheritdoc/>
    public async Task<(DynamoTransactionRejection Code, int ChangeSetIndex)> ValidateTransactionAsync(DynamoTransaction transaction, CancellationToken cancellationToken)
    {
        // A read lock lets validation run alongside other readers but never while a writer is
        // changing the graph.
        using var readerLockHolder = await ReaderWriterLock.ReadLockAsync(cancellationToken);
        return ValidateTransactionIterative(transaction, cancellationToken);
    }

    // side effects given a set of changes..

    #region Side Effects
    private void ApplyEntityTraitValueChanges<TEntity>(IEnumerable<(TEntity Parent, IDynamoTrait Trait, object _, object? NewValue, IDynamoTraitValue? TraitValue)> changes) where TEntity : IDynamoEntity
    {
        // The third tuple element is ignored. The cases are: no existing value and a null new
        // value does nothing, no existing value creates one, a null new value deletes the existing
        // one, and otherwise the existing value is updated in place.
        foreach (var (parent, trait, _, newValue, traitValue) in changes)
            if (traitValue == null)
            {
                if (newValue != null)
                {
                    // The trait value is built by the Autofac lifetime scope, with the parent,
                    // trait and value passed as a typed init-args parameter, so the registered
                    // implementation decides the concrete type.
                    var newTraitValue = lifetimeScope.Resolve<IDynamoTraitValue>(TypedParameter.From(new DynamoTraitValueInitArgs(parent, trait, newValue)));
                    traitValueByEntityAndTrait.Add((parent, trait), newTraitValue);
                    // The value is indexed before OnTraitValueCreated, so event handlers already
                    // find it in the indexes.
                    IndexTraitValue(newTraitValue);
                    OnTraitValueCreated(newTraitValue);
                }
            }
            else if (newValue == null)
                DeleteTraitValue(traitValue);
            else
            {
                // The value is unindexed while the old value is still set and reindexed after the
                // new one is assigned, so the reference indexes follow the change. The cast means
                // any implementation other than DynamoTraitValue throws InvalidCastException here.
                UnindexTraitValueReference(traitValue);
                ((DynamoTraitValue)traitValue).Value = newValue;
                IndexTraitValueReference(traitValue);
                // The update event fires last, after the indexes reflect the new value.
                OnTraitValueUpdated(traitValue);
            }
    }

    /// <summary>
    /// Deletes the children by taking the first item each time and re-reading Count, so
    /// DeleteEntity must remove that child from this same list, or the loop never ends. A null list
    /// is a no-op.
    /// </summary>
    private void DeleteEntities<TChild>(IList<TChild>? children) where TChild : IDynamoEntity
    {
        if (children is null)
            return;
        while (children.Count > 0)
            DeleteEntity(children[0]);
    }
    #endregion Side Effects

    #region Children
    /// <summary>
    /// Creates the parent's collection the first time one of its children is added. Later adds
    /// append to the same observable collection, so observers of it see the change.
    /// </summary>
    private static void AddChild<TParent, TChild>(Dictionary<TParent, ObservableCollection<TChild>> childrenByParent, TParent parent, TChild child)
    {
        if (!childrenByParent.TryGetValue(parent, out var children))
        {
            children = new();
            childrenByParent.Add(parent, children);
        }
        children.Add(child);
    }

    /// <summary>
    /// An unknown parent is ignored. A collection that becomes empty stays in the dictionary, so an
    /// earlier observer of it keeps the same instance.
    /// </summary>
    private static void RemoveChild<TParent, TChild>(Dictionary<TParent, ObservableCollection<TChild>> childrenByParent, TParent parent, TChild child)
    {
        if (childrenByParent.TryGetValue(parent, out var children))
            children.Remove(child);
    }
    #endregion Children

    #region Scope Plans
    /// <summary>
    /// Bundles the traversal expressions for one holder, cached by type in entityScopePlans or by
    /// trait in traitScopePlans.
    /// </summary>
    sealed class ScopePlan
    {
        public Expression<Func<IDynamoAssignment, IEnumerable<IDynamoEntityAssociated>>> AssignmentLeaf { get; }
        public Expression<Func<IDynamoAssignment, IEnumerable<IDynamoEntityAssociated>>> AssignmentSlices { get; }
        public Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntityAssociated>>> EntityLeaf { get; }
        public Type HolderType { get; }
        public Expression<Func<IDynamoTimeSlice, IEnumerable<IDynamoEntityAssociated>>> TimeSliceLeaf { get; }
        public IDynamoTrait? Trait { get; }
        public Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntityAssociated>>> Traverse { get; }
    }
    #endregion Scope Plans

    /// <summary>
    /// Returns a value from the core within a read lock.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to return from reading from the <see cref="DynamoCore"/>.
    /// </typeparam>
    /// <param name="func">
    /// A <see cref="Func{TResult}"/> that will read from the <see cref="DynamoCore"/> in a read lock.
    /// </param>
    /// <returns>
    /// The value computed from reading from the <see cref="DynamoCore"/> inside a read lock.
    /// </returns>
    public T Read<T>(Func<T> func)
    {
        // If this flow holds no lock, the read lock is awaited on a thread-pool task and the
        // caller blocks on that task, so the wait does not depend on the caller's synchronization
        // context.
        ArgumentNullException.ThrowIfNull(func);
        if (!ReaderWriterLock.IsAnyLockHeld)
            return Task.Run(async () =>
            {
                using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
                return func();
            }).GetAwaiter().GetResult();
        // When this flow already holds a lock, the read lock is requested on the same flow so it
        // nests under the held one, and the wait is blocked on synchronously.
        using var readerLockHold = ReaderWriterLock.ReadLockAsync().GetAwaiter().GetResult();
        return func();
    }

    /// <summary>
    /// Executes an action that reads from the core within a read lock.
    /// </summary>
    /// <param name="action">
    /// A <see cref="Action"/> that will read from the <see cref="DynamoCore"/> in a read lock.
    /// </param>
    public async Task ReadAsync(Action action)
    {
        // The action is synchronous and runs entirely inside the read lock, which is released when
        // the method returns.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        action();
    }

    /// <summary>
    /// Returns a value from the core within a read lock.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to return from reading from the <see cref="DynamoCore"/>.
    /// </typeparam>
    /// <param name="func">
    /// A <see cref="Func{TResult}"/> that will read from the <see cref="DynamoCore"/> in a read lock.
    /// </param>
    /// <returns>
    /// The value computed from reading from the <see cref="DynamoCore"/> inside a read lock.
    /// </returns>
    public async Task<T> ReadAsync<T>(Func<T> func)
    {
        ArgumentNullException.ThrowIfNull(func);
        // Same as the action overload, except that the function's result is returned after the
        // lock is released.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return func();
    }

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoEntityQuery> QueryEntitiesAsync(IEntityScope scope, Expression<Func<IDynamoEntity, bool>>? predicate = null)
    {
        // The lock covers only the building of the query. The returned query, which the caller
        // must dispose, outlives the lock.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryEntitiesInternal(scope, predicate);
    }

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoEntityQuery> QueryEntitiesUnderLockAsync(IEntityScope scope, Expression<Func<IDynamoEntity, bool>>? predicate = null) =>
        Task.FromResult<IDynamoEntityQuery>(QueryEntitiesInternal(scope, predicate));

    /// <summary>
    /// Observes the dictionary, projects it to a collection of its values, and casts those to
    /// IDynamoEntity. Each stage is chained with DisposeWhenDependentDisposed, so disposing the
    /// final query also releases the earlier stages.
    /// </summary>
    [return: DisposeWhenDiscarded]
    IObservableCollectionQuery<IDynamoEntity> QueryEntitiesById<TEntity>(ObservableDictionary<Guid, TEntity> entityById) where TEntity : IDynamoEntity =>
        collectionObserver.ObserveReadOnlyDictionary(entityById)
                          .DisposeWhenDependentDisposed(entities => entities.ObserveToCollection())
                          .DisposeWhenDependentDisposed(entities => entities.ObserveCast<IDynamoEntity>());

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoValueQuery> QueryIntrinsicValueAsync(IValueScope scope, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values)
    {
        // The read lock is held only while QueryIntrinsicValueInternal builds the query.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryIntrinsicValueInternal(scope, intrinsicValue, predicate, transformSelector, scalarMode);
    }

    /// <summary>
    /// The UnderLock variants take no lock and wrap the synchronously built query in a completed
    /// task, so the caller must already hold the lock.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private Task<IDynamoValueQuery> QueryIntrinsicValueUnderLockAsync(IValueScope scope, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Task.FromResult<IDynamoValueQuery>(QueryIntrinsicValueInternal(scope, intrinsicValue, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoValueQuery> QueryIntrinsicValueAsync(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values)
    {
        // GetEntityValueScope turns a single entity into a value scope, so the entity overloads
        // reuse the scope-based internal methods.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryIntrinsicValueInternal(GetEntityValueScope(entity), intrinsicValue, predicate, transformSelector, scalarMode);
    }

    [return: DisposeWhenDiscarded]
    private Task<IDynamoValueQuery> QueryIntrinsicValueUnderLockAsync(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Task.FromResult<IDynamoValueQuery>(QueryIntrinsicValueInternal(GetEntityValueScope(entity), intrinsicValue, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoValueQuery> QueryMeasureAsync(IValueScope scope, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values)
    {
        // Same locking pattern as the intrinsic value queries: read lock held only while
        // QueryMeasureInternal runs.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryMeasureInternal(scope, subject, measure, dataType, predicate, scalarMode);
    }

    /// <summary>
    /// Takes no lock of its own, so it may only be called while the caller holds the lock.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private Task<IDynamoValueQuery> QueryMeasureUnderLockAsync(IValueScope scope, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Task.FromResult<IDynamoValueQuery>(QueryMeasureInternal(scope, subject, measure, dataType, predicate, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoValueQuery> QueryMeasureAsync(IDynamoEntity entity, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values)
    {
        // The entity is converted to a value scope under the lock, then handled like the scope
        // overload.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryMeasureInternal(GetEntityValueScope(entity), subject, measure, dataType, predicate, scalarMode);
    }

    [return: DisposeWhenDiscarded]
    private Task<IDynamoValueQuery> QueryMeasureUnderLockAsync(IDynamoEntity entity, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Task.FromResult<IDynamoValueQuery>(QueryMeasureInternal(GetEntityValueScope(entity), subject, measure, dataType, predicate, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoValueQuery> QueryTraitValueAsync(IValueScope scope, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values)
    {
        // The read lock is held only while QueryTraitValueInternal builds the query.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryTraitValueInternal(scope, trait, predicate, transformSelector, scalarMode);
    }

    /// <summary>
    /// Takes no lock and completes synchronously, so the caller must already hold the lock.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private Task<IDynamoValueQuery> QueryTraitValueUnderLockAsync(IValueScope scope, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Task.FromResult<IDynamoValueQuery>(QueryTraitValueInternal(scope, trait, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public async Task<IDynamoValueQuery> QueryTraitValueAsync(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values)
    {
        // Same as the scope overload, with the entity first converted to its value scope.
        using var readLockHolder = await ReaderWriterLock.ReadLockAsync();
        return QueryTraitValueInternal(GetEntityValueScope(entity), trait, predicate, transformSelector, scalarMode);
    }

    [return: DisposeWhenDiscarded]
    private Task<IDynamoValueQuery> QueryTraitValueUnderLockAsync(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Task.FromResult<IDynamoValueQuery>(QueryTraitValueInternal(GetEntityValueScope(entity), trait, predicate, transformSelector, scalarMode));

    #region Time Tracking
    /// <summary>
    /// Runs until cancelled or until the timer stops. Each tick awaits TimingSlicesTickAsync before
    /// waiting again, so tick handling never overlaps itself.
    /// </summary>
    async Task TimeTrackingTimerWorkAsync()
    {
        var cancellationToken = timeTrackingCts.Token;
        // The timer is tied to timeProvider, and PeriodicTimer combines ticks missed during slow
        // work into one, so a tick that takes longer than a second does not queue up several.
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(1), timeProvider);
        while (true)
        {
            try
            {
                // WaitForNextTickAsync returns false once the timer is disposed, which also ends
                // the loop.
                if (!await timer.WaitForNextTickAsync(cancellationToken).ConfigureAwait(false))
                    break;
                // This catches a cancellation that arrives between the tick and the work, so no
                // tick starts after the token is cancelled.
                cancellationToken.ThrowIfCancellationRequested();
                // A cancellation thrown from inside the tick work is also caught below, but any
                // other exception escapes and ends the loop.
                await TimingSlicesTickAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation ends the loop quietly instead of faulting the task that runs it.
                break;
            }
        }
    }
    #endregion Time Tracking
}
