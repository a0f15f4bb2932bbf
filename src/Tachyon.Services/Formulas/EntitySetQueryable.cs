/*
 * Pins queries to one EntitySetValueScope by wrapping another IDynamoQueryable. Overloads that
 * take an IValueScope or IEntityScope pass their arguments to the wrapped queryable unchanged.
 * Overloads that take an IDynamoEntity put the captured valueScope in the entity's place before
 * forwarding. In the windowed sums the entity is not dropped: it moves into the windowEntity
 * argument, so it still sets the window while the sum runs over valueScope. The wrapper keeps no
 * reference to any query it returns, so each result is the wrapped queryable's own query.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Epiforge.Extensions.Expressions.Observable;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

/// <summary>
/// This wraps another queryable. Every call that takes an IValueScope goes straight through, while
/// calls that take an entity ignore it and use the captured valueScope instead.
/// </summary>
internal sealed class EntitySetQueryable(IDynamoQueryable queryable, EntitySetValueScope valueScope) : IDynamoQueryable
{
    /// <summary>
    /// The queryable every member forwards to; no member here assigns it after construction.
    /// </summary>
    private IDynamoQueryable queryable = queryable;
    /// <summary>
    /// Replaces the entity in every entity-taking overload, including the two windowed sums.
    /// </summary>
    private readonly EntitySetValueScope valueScope = valueScope;

    /// <summary>
    /// Entity queries take an IEntityScope and have no entity-taking overload, so the scope and
    /// predicate pass through unchanged.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoEntityQuery> QueryEntitiesAsync(IEntityScope scope, Expression<Func<IDynamoEntity, bool>>? predicate = null) => queryable.QueryEntitiesAsync(scope, predicate);

    /// <summary>
    /// Scope-taking overload: the caller's scope reaches the wrapped queryable as given, and
    /// valueScope plays no part. Only the entity-taking twin below substitutes it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoValueQuery> QueryIntrinsicValueAsync(IValueScope scope, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryIntrinsicValueAsync(scope, intrinsicValue, predicate, transformSelector, scalarMode);

    /// <summary>
    /// The entity argument is not used, so the query runs against valueScope and not against that
    /// entity.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoValueQuery> QueryIntrinsicValueAsync(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryIntrinsicValueAsync(valueScope, intrinsicValue, predicate, transformSelector, scalarMode);

    /// <summary>
    /// The subject, measure expression, data type and predicate go through untouched. The scope is
    /// the only argument this class ever changes, and here even that is passed as given.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoValueQuery> QueryMeasureAsync(IValueScope scope, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryMeasureAsync(scope, subject, measure, dataType, predicate, scalarMode);

    /// <summary>
    /// As above, the query runs against the captured valueScope, whatever entity is passed.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoValueQuery> QueryMeasureAsync(IDynamoEntity entity, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryMeasureAsync(valueScope, subject, measure, dataType, predicate, scalarMode);

    /// <summary>
    /// Forwards as given. The trait, predicate, transform selector and scalar mode keep the
    /// caller's values, which default to null and QueryScalarMode.Values when omitted.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoValueQuery> QueryTraitValueAsync(IValueScope scope, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryTraitValueAsync(scope, trait, predicate, transformSelector, scalarMode);

    /// <summary>
    /// The entity is ignored here too, and the query runs against valueScope.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public Task<IDynamoValueQuery> QueryTraitValueAsync(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryTraitValueAsync(valueScope, trait, predicate, transformSelector, scalarMode);

    /// <summary>
    /// Synchronous counterpart of QueryEntitiesAsync, forwarded the same way with no scope
    /// substitution.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoEntityQuery QueryEntities(IEntityScope scope, Expression<Func<IDynamoEntity, bool>>? predicate = null) => queryable.QueryEntities(scope, predicate);

    /// <summary>
    /// Synchronous scope-taking overload; unlike the entity overload right after it, the caller's
    /// scope is used.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValue(IValueScope scope, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryIntrinsicValue(scope, intrinsicValue, predicate, transformSelector, scalarMode);

    /// <summary>
    /// The entity parameter is never read. The call becomes the wrapped scope overload with
    /// valueScope, so any two entities passed here produce the same query.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValue(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryIntrinsicValue(valueScope, intrinsicValue, predicate, transformSelector, scalarMode);

    /// <summary>
    /// Passes scope, windowEntity and window through as given, so the window comes from
    /// windowEntity and the sum covers the caller's scope.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValueWindowedSum(IValueScope scope, IntrinsicValue intrinsicValue, IDynamoEntity windowEntity, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) => queryable.QueryIntrinsicValueWindowedSum(scope, intrinsicValue, windowEntity, window, predicate);

    /// <summary>
    /// The entity still sets the window, while the sum runs over valueScope.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValueWindowedSum(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) => queryable.QueryIntrinsicValueWindowedSum(valueScope, intrinsicValue, entity, window, predicate);

    /// <summary>
    /// Scope-taking measure query, forwarded unchanged. The entity overload below reaches this same
    /// wrapped overload, but with valueScope.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryMeasure(IValueScope scope, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryMeasure(scope, subject, measure, dataType, predicate, scalarMode);

    /// <summary>
    /// Synchronous entity overload: the entity is dropped and valueScope is sent in its place, as
    /// in QueryMeasureAsync's entity overload.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryMeasure(IDynamoEntity entity, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryMeasure(valueScope, subject, measure, dataType, predicate, scalarMode);

    /// <summary>
    /// Scope-taking trait value query, forwarded with every argument as given.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValue(IValueScope scope, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryTraitValue(scope, trait, predicate, transformSelector, scalarMode);

    /// <summary>
    /// The entity is discarded here too. The wrapped queryable receives valueScope along with the
    /// same trait, predicate, transform selector and scalar mode.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValue(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object, object>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) => queryable.QueryTraitValue(valueScope, trait, predicate, transformSelector, scalarMode);

    /// <summary>
    /// Forwarded unchanged, so the caller's scope is summed over the window that the window
    /// expression gives for windowEntity.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValueWindowedSum(IValueScope scope, IDynamoTrait trait, IDynamoEntity windowEntity, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) => queryable.QueryTraitValueWindowedSum(scope, trait, windowEntity, window, predicate);

    /// <summary>
    /// As with intrinsic values, the entity sets the window and the sum runs over valueScope.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValueWindowedSum(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) => queryable.QueryTraitValueWindowedSum(valueScope, trait, entity, window, predicate);
}
