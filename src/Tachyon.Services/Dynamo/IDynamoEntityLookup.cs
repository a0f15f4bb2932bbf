namespace Tachyon.Services.Dynamo;

/// <summary>
/// Provides methods for retrieving various Dynamo entities by their unique identifiers. Each method attempts to locate
/// an entity of the specified type; if no entity is found with the given id, the method returns <c>null</c>.
/// </summary>
/// <remarks>Entity interfaces are organized hierarchically. For example, <see cref="IDynamoAssignment"/>, <see cref="IDynamoListValue"/>, <see cref="IDynamoPerson"/>, <see cref="IDynamoTimeSlice"/>, and <see cref="IDynamoTrait"/> inherit from <see cref="IDynamoEntity"/>.
/// <para>Use this interface to access Dynamo entities programmatically when building features that need to resolve
/// entity references at runtime.</para></remarks>
public partial interface IDynamoEntityLookup {
    /// <summary>
    /// Attempts to retrieve the assignment associated with the specified identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the assignment to retrieve.</param>
    IDynamoAssignment TryGetAssignment(Guid id);
    /// <summary>
    /// Attempts to retrieve the Dynamo list value associated with the specified identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the list value to retrieve.</param>
    IDynamoListValue TryGetListValue(Guid id);
    /// <summary>
    /// Attempts to retrieve the person associated with the specified identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the person to retrieve.</param>
    IDynamoPerson TryGetPerson(Guid id);
    /// <summary>
    /// Attempts to retrieve a time slice associated with the specified identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the time slice to retrieve.</param>
    IDynamoTimeSlice TryGetTimeSlice(Guid id);
    /// <summary>
    /// Attempts to retrieve a trait associated with the specified identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the trait to retrieve.</param>
    IDynamoTrait TryGetTrait(Guid id);
    /// <summary>
    /// Attempts to retrieve the work item associated with the specified identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the work item to retrieve.</param>
    IDynamoWorkItem TryGetWorkItem(Guid id);
}

/// <summary>
/// Defines methods for querying entities, values, and calculated metrics within Dynamo. These methods support retrieving
/// entities, intrinsic values, trait values, measures, and window-based sums, either as lists or single values.
/// </summary>
/// <remarks>Queries can optionally be filtered by predicates and scoped for plus/minus grading.</remarks>
public partial interface IDynamoQueryable {
    /// <summary>
    /// Streams every <see cref="IDynamoEntity"/> of the specified entity scope, optionally filtered by <paramref name="predicate"/>.
    ///             </summary>
    /// <param name="scope">The inclusive entity scope to load.</param>
    /// <param name="predicate">An optional expression used to filter the returned entities.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    IDynamoEntityQuery QueryEntities(Tachyon.Data.IEntityScope scope, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null);
    /// <summary>
    /// Asynchronously loads every <see cref="IDynamoEntity"/> of the specified entity scope, optionally filtered by <paramref name="predicate"/>.
    ///             </summary>
    /// <param name="scope">The inclusive entity scope to load.</param>
    /// <param name="predicate">An optional expression used to filter the returned entities.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoEntityQuery> QueryEntitiesAsync(Tachyon.Data.IEntityScope scope, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null);
    /// <summary>
    /// Streams the calculated result of the specified <see cref="Tachyon.Data.IntrinsicValue"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="intrinsicValue">The intrinsic value to query.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to each calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryIntrinsicValue(Tachyon.Data.IValueScope scope, Tachyon.Data.IntrinsicValue intrinsicValue, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Streams the calculated result of the specified <see cref="Tachyon.Data.IntrinsicValue"/> for a single entity, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="intrinsicValue">The intrinsic value to query.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to the calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryIntrinsicValue(global::Tachyon.Services.Dynamo.IDynamoEntity entity, Tachyon.Data.IntrinsicValue intrinsicValue, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Asynchronously calculates the result of the specified <see cref="Tachyon.Data.IntrinsicValue"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="intrinsicValue">The intrinsic value to query.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to each calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoValueQuery> QueryIntrinsicValueAsync(Tachyon.Data.IValueScope scope, Tachyon.Data.IntrinsicValue intrinsicValue, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Asynchronously calculates the result of the specified <see cref="Tachyon.Data.IntrinsicValue"/> for a single entity, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="intrinsicValue">The intrinsic value to query.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to the calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoValueQuery> QueryIntrinsicValueAsync(global::Tachyon.Services.Dynamo.IDynamoEntity entity, Tachyon.Data.IntrinsicValue intrinsicValue, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Streams a sum of <paramref name="intrinsicValue"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/>, where each entity within the inclusive <paramref name="window"/> of <paramref name="windowEntity"/> contributes once.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="intrinsicValue">The intrinsic value to query.</param>
    /// <param name="windowEntity">The entity whose <paramref name="window"/> governs the interval in which other entities contribute.</param>
    /// <param name="window">Selects the <see cref="Tachyon.Data.DateTimeOffsetRange"/> of <paramref name="windowEntity"/> governing the calculation.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryIntrinsicValueWindowedSum(Tachyon.Data.IValueScope scope, Tachyon.Data.IntrinsicValue intrinsicValue, global::Tachyon.Services.Dynamo.IDynamoEntity windowEntity, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, Tachyon.Data.DateTimeOffsetRange>> window, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null);
    /// <summary>
    /// Streams a sum of <paramref name="intrinsicValue"/> for a single entity, where entities within the inclusive <paramref name="window"/> of <paramref name="entity"/> contribute once each, optionally filtered by <paramref name="predicate"/>
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="intrinsicValue">The intrinsic value to query.</param>
    /// <param name="window">Selects the <see cref="Tachyon.Data.DateTimeOffsetRange"/> of <paramref name="entity"/> governing the calculation.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryIntrinsicValueWindowedSum(global::Tachyon.Services.Dynamo.IDynamoEntity entity, Tachyon.Data.IntrinsicValue intrinsicValue, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, Tachyon.Data.DateTimeOffsetRange>> window, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null);
    /// <summary>
    /// Streams the calculated result of the specified <paramref name="measure"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/>.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="subject">Identifies the dimension by which the measure is calculated, interpreted based on the type of trait subject. For <see cref="Tachyon.Data.Trait"/>, <see cref="Tachyon.Data.ITemporalTrait"/>, and <see cref="Tachyon.Data.IListValueTrait"/> this must be an <see cref="IDynamoEntity"/>. For <see cref="Tachyon.Data.IObjectListTrait"/> this can be a <see cref="Tachyon.Data.BuiltInType"/> or an <see cref="IDynamoEntity"/>
    ///             .</param>
    /// <param name="measure">An expression that returns values calculated by the specified <paramref name="subject"/>.</param>
    /// <param name="dataType">The data type of the values returned by the expression defining the measure.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryMeasure(Tachyon.Data.IValueScope scope, global::OneOf.OneOf<global::System.Type, global::Tachyon.Services.Dynamo.IDynamoTrait> subject, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, object>> measure, Tachyon.Data.DataType dataType, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Streams the calculated result of the specified <paramref name="measure"/> for a single entity, optionally filtered by <paramref name="predicate"/>.
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="subject">Identifies the dimension by which the measure is calculated, interpreted based on the type of trait subject. For <see cref="Tachyon.Data.Trait"/>, <see cref="Tachyon.Data.ITemporalTrait"/>, and <see cref="Tachyon.Data.IListValueTrait"/> this must be an <see cref="IDynamoEntity"/>. For <see cref="Tachyon.Data.IObjectListTrait"/> this can be a <see cref="Tachyon.Data.BuiltInType"/> or an <see cref="IDynamoEntity"/>
    ///             .</param>
    /// <param name="measure">An expression that returns values calculated by the specified <paramref name="subject"/>.</param>
    /// <param name="dataType">The data type of the values returned by the expression defining the measure.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryMeasure(global::Tachyon.Services.Dynamo.IDynamoEntity entity, global::OneOf.OneOf<global::System.Type, global::Tachyon.Services.Dynamo.IDynamoTrait> subject, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, object>> measure, Tachyon.Data.DataType dataType, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Asynchronously calculates the result of the specified <paramref name="measure"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/>.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="subject">Identifies the dimension by which the measure is calculated, interpreted based on the type of trait subject. For <see cref="Tachyon.Data.Trait"/>, <see cref="Tachyon.Data.ITemporalTrait"/>, and <see cref="Tachyon.Data.IListValueTrait"/> this must be an <see cref="IDynamoEntity"/>. For <see cref="Tachyon.Data.IObjectListTrait"/> this can be a <see cref="Tachyon.Data.BuiltInType"/> or an <see cref="IDynamoEntity"/>
    ///             .</param>
    /// <param name="measure">An expression that returns values calculated by the specified <paramref name="subject"/>.</param>
    /// <param name="dataType">The data type of the values returned by the expression defining the measure.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoValueQuery> QueryMeasureAsync(Tachyon.Data.IValueScope scope, global::OneOf.OneOf<global::System.Type, global::Tachyon.Services.Dynamo.IDynamoTrait> subject, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, object>> measure, Tachyon.Data.DataType dataType, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Asynchronously calculates the result of the specified <paramref name="measure"/> for a single entity, optionally filtered by <paramref name="predicate"/>.
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="subject">Identifies the dimension by which the measure is calculated, interpreted based on the type of trait subject. For <see cref="Tachyon.Data.Trait"/>, <see cref="Tachyon.Data.ITemporalTrait"/>, and <see cref="Tachyon.Data.IListValueTrait"/> this must be an <see cref="IDynamoEntity"/>. For <see cref="Tachyon.Data.IObjectListTrait"/> this can be a <see cref="Tachyon.Data.BuiltInType"/> or an <see cref="IDynamoEntity"/>
    ///             .</param>
    /// <param name="measure">An expression that returns values calculated by the specified <paramref name="subject"/>.</param>
    /// <param name="dataType">The data type of the values returned by the expression defining the measure.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoValueQuery> QueryMeasureAsync(global::Tachyon.Services.Dynamo.IDynamoEntity entity, global::OneOf.OneOf<global::System.Type, global::Tachyon.Services.Dynamo.IDynamoTrait> subject, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, object>> measure, Tachyon.Data.DataType dataType, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Streams the calculated result of the specified <paramref name="trait"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="trait">The trait to query.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to each calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryTraitValue(Tachyon.Data.IValueScope scope, global::Tachyon.Services.Dynamo.IDynamoTrait trait, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Streams the calculated result of the specified <paramref name="trait"/> for a single entity, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>
    ///             .</summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="trait">The trait to query.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to the calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryTraitValue(global::Tachyon.Services.Dynamo.IDynamoEntity entity, global::Tachyon.Services.Dynamo.IDynamoTrait trait, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Asynchronously calculates the result of the specified <paramref name="trait"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="trait">The trait to query.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to each calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoValueQuery> QueryTraitValueAsync(Tachyon.Data.IValueScope scope, global::Tachyon.Services.Dynamo.IDynamoTrait trait, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Asynchronously calculates the result of the specified <paramref name="trait"/> for a single entity, optionally filtered by <paramref name="predicate"/> and transformed by <paramref name="transformSelector"/>.
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="trait">The trait to query.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    /// <param name="transformSelector">An optional transform applied to the calculated value after querying.</param>
    /// <param name="scalarMode">Indicates whether the query is not a scalar or if it supports an anchored grading scalar.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::System.Threading.Tasks.Task<global::Tachyon.Services.Dynamo.IDynamoValueQuery> QueryTraitValueAsync(global::Tachyon.Services.Dynamo.IDynamoEntity entity, global::Tachyon.Services.Dynamo.IDynamoTrait trait, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null, global::System.Linq.Expressions.Expression<global::System.Func<object, object>> transformSelector = null, Tachyon.Data.QueryScalarMode scalarMode = Tachyon.Data.QueryScalarMode.Values);
    /// <summary>
    /// Streams a sum of <paramref name="trait"/> for all entities within the specified value scope, optionally filtered by <paramref name="predicate"/>, where each entity within the inclusive <paramref name="window"/> of <paramref name="windowEntity"/> contributes once.
    ///             </summary>
    /// <param name="scope">The inclusive value scope to query.</param>
    /// <param name="trait">The trait to query.</param>
    /// <param name="windowEntity">The entity whose <paramref name="window"/> governs the interval in which other entities contribute.</param>
    /// <param name="window">Selects the <see cref="Tachyon.Data.DateTimeOffsetRange"/> of <paramref name="windowEntity"/> governing the calculation.</param>
    /// <param name="predicate">An optional expression that limits which entities are included in the query.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryTraitValueWindowedSum(Tachyon.Data.IValueScope scope, global::Tachyon.Services.Dynamo.IDynamoTrait trait, global::Tachyon.Services.Dynamo.IDynamoEntity windowEntity, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, Tachyon.Data.DateTimeOffsetRange>> window, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null);
    /// <summary>
    /// Streams a sum of <paramref name="trait"/> for a single entity, where entities within the inclusive <paramref name="window"/> of <paramref name="entity"/> contribute once each, optionally filtered by <paramref name="predicate"/>
    ///             </summary>
    /// <param name="entity">The entity to calculate the requested value for.</param>
    /// <param name="trait">The trait to query.</param>
    /// <param name="window">Selects the <see cref="Tachyon.Data.DateTimeOffsetRange"/> of <paramref name="entity"/> governing the calculation.</param>
    /// <param name="predicate">An optional expression that limits whether the result is included in the query.</param>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Tachyon.Services.Dynamo.IDynamoValueQuery QueryTraitValueWindowedSum(global::Tachyon.Services.Dynamo.IDynamoEntity entity, global::Tachyon.Services.Dynamo.IDynamoTrait trait, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, Tachyon.Data.DateTimeOffsetRange>> window, global::System.Linq.Expressions.Expression<global::System.Func<global::Tachyon.Services.Dynamo.IDynamoEntity, bool>> predicate = null);
}
