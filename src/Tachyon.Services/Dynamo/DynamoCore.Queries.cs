/*
 * Builds live queries over the core's entities and hands each back as a query object the caller
 * must dispose. Every public method runs its internal builder inside Read. The builders all follow
 * one path: take the entities of a scope from the core's by-id dictionaries, filter them by the
 * optional predicate, map each entity to a value, and aggregate the values by the scalar mode.
 * Measure queries also walk from the scope's entity type to the subject's entities using the child
 * collections and the observed trait values the core keeps. Each stage is derived through
 * DisposeWhenDependentDisposed, which ties the lifetime of each stage to the stage built from it,
 * so only the final query is handed out.
 */
using System.Linq.Expressions;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using OneOf;
using Tachyon.Data;

namespace Tachyon.Services.Dynamo;

/// <summary>
/// Live queries: each follows the entity collections, and what its expressions read of the
/// entities, until it is disposed.
/// </summary>
public partial class DynamoCore
{
    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoEntityQuery QueryEntities(IEntityScope scope, Expression<Func<IDynamoEntity, bool>>? predicate = null) =>
        Read(() => QueryEntitiesInternal(scope, predicate));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValue(IValueScope scope, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Read(() => QueryIntrinsicValueInternal(scope, intrinsicValue, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValue(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Read(() => QueryIntrinsicValueInternal(GetEntityValueScope(entity), intrinsicValue, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValueWindowedSum(IValueScope scope, IntrinsicValue intrinsicValue, IDynamoEntity windowEntity, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) =>
        Read(() => QueryWindowedSumInternal(scope, IntrinsicValueSelector(intrinsicValue), windowEntity, window, predicate));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryIntrinsicValueWindowedSum(IDynamoEntity entity, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) =>
        Read(() => QueryWindowedSumInternal(GetEntityValueScope(entity), IntrinsicValueSelector(intrinsicValue), entity, window, predicate));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryMeasure(IValueScope scope, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Read(() => QueryMeasureInternal(scope, subject, measure, dataType, predicate, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryMeasure(IDynamoEntity entity, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Read(() => QueryMeasureInternal(GetEntityValueScope(entity), subject, measure, dataType, predicate, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValue(IValueScope scope, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Read(() => QueryTraitValueInternal(scope, trait, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValue(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate = null, Expression<Func<object?, object?>>? transformSelector = null, QueryScalarMode scalarMode = QueryScalarMode.Values) =>
        Read(() => QueryTraitValueInternal(GetEntityValueScope(entity), trait, predicate, transformSelector, scalarMode));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValueWindowedSum(IValueScope scope, IDynamoTrait trait, IDynamoEntity windowEntity, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) =>
        Read(() => QueryWindowedSumInternal(scope, TraitValueSelector(trait), windowEntity, window, predicate));

    /// <inheritdoc/>
    [return: DisposeWhenDiscarded]
    public IDynamoValueQuery QueryTraitValueWindowedSum(IDynamoEntity entity, IDynamoTrait trait, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate = null) =>
        Read(() => QueryWindowedSumInternal(GetEntityValueScope(entity), TraitValueSelector(trait), entity, window, predicate));

    /// <summary>
    /// Only filters the scope's entities; no value is read from them. The result is wrapped with
    /// this core in an entity query.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private DynamoCoreEntityQuery QueryEntitiesInternal(IEntityScope scope, Expression<Func<IDynamoEntity, bool>>? predicate) =>
        new(this, Filter(QueryScopeEntities(scope), predicate));

    /// <summary>
    /// Differs from QueryTraitValueInternal only in the selector it passes to QueryValues.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private DynamoCoreValueQuery QueryIntrinsicValueInternal(IValueScope scope, IntrinsicValue intrinsicValue, Expression<Func<IDynamoEntity, bool>>? predicate, Expression<Func<object?, object?>>? transformSelector, QueryScalarMode scalarMode) =>
        QueryValues(scope, predicate, IntrinsicValueSelector(intrinsicValue), transformSelector, scalarMode);

    /// <summary>
    /// The trait selector reads each entity's observed trait values, so a trait value added or
    /// removed later changes the result without rebuilding the query.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private DynamoCoreValueQuery QueryTraitValueInternal(IValueScope scope, IDynamoTrait trait, Expression<Func<IDynamoEntity, bool>>? predicate, Expression<Func<object?, object?>>? transformSelector, QueryScalarMode scalarMode) =>
        QueryValues(scope, predicate, TraitValueSelector(trait), transformSelector, scalarMode);

    /// <summary>
    /// Measures the entities of the subject that go with the entities of the scope: the assignments
    /// and time slices below a person or work item, the assignment, person and work item above a
    /// time slice, or (for a trait) the list values of the trait the entities have.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private DynamoCoreValueQuery QueryMeasureInternal(IValueScope scope, OneOf<Type, IDynamoTrait> subject, Expression<Func<IDynamoEntity, object?>> measure, DataType dataType, Expression<Func<IDynamoEntity, bool>>? predicate, QueryScalarMode scalarMode)
    {
        // The predicate is applied to the scope's entities before the path is walked. For a person
        // scope measuring time slices, it therefore picks which people are counted, not which
        // slices.
        var entities = Filter(QueryValueScopeEntities(scope), predicate);
        // Each step flattens one level. From a person to time slices there are two steps: person
        // to assignments, then assignments to time slices. MeasurePath is an iterator, so an
        // unrelated pair of types throws here, when the loop first enumerates it.
        foreach (var step in MeasurePath(EntityTypeOf(scope), subject))
            entities = entities.DisposeWhenDependentDisposed(source => source.SelectMany(step));
        // The measure is evaluated on the subject's entities at the end of the path, not on the
        // scope's entities.
        var values = entities.DisposeWhenDependentDisposed(source => source.ObserveSelect(measure));
        // An integer measure read as a float is widened, so the scalars are worked out in floats.
        if (dataType is DataType.Float)
            values = values.DisposeWhenDependentDisposed(source => source.ObserveSelect(value => value is long ? (double)(long)value : value));
        // The original scope is passed on. For a single-entity scope in Values mode, only the
        // first measured value is returned, even when the path reaches many entities.
        return new(this, values.DisposeWhenDependentDisposed(source => source.ObserveAggregate(list => Aggregate(list, scope, scalarMode))));
    }

    /// <summary>
    /// The values are the selector applied to the filtered scope entities. The window is observed
    /// separately on windowEntity. The entity overloads pass the same entity as both the scope and
    /// the window entity.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private DynamoCoreWindowedSumQuery QueryWindowedSumInternal(IValueScope scope, Expression<Func<IDynamoEntity, object?>> selector, IDynamoEntity windowEntity, Expression<Func<IDynamoEntity, DateTimeOffsetRange>> window, Expression<Func<IDynamoEntity, bool>>? predicate) =>
        new(this, Filter(QueryValueScopeEntities(scope), predicate).DisposeWhenDependentDisposed(entities => entities.ObserveSelect(selector)), expressionObserver.Observe(window, windowEntity));

    /// <summary>
    /// The shared pipeline for intrinsic and trait value queries: entities, then the selector, then
    /// the optional transform, then Aggregate.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private DynamoCoreValueQuery QueryValues(IValueScope scope, Expression<Func<IDynamoEntity, bool>>? predicate, Expression<Func<IDynamoEntity, object?>> selector, Expression<Func<object?, object?>>? transformSelector, QueryScalarMode scalarMode)
    {
        // A value is produced for every filtered entity, including null. Aggregate decides later
        // whether nulls count.
        var values = Filter(QueryValueScopeEntities(scope), predicate).DisposeWhenDependentDisposed(entities => entities.ObserveSelect(selector));
        // When there is no transform, no stage is added. When there is one, it runs on each value
        // before aggregation, so scalars such as Sum are worked out on the transformed values.
        if (transformSelector is not null)
            values = values.DisposeWhenDependentDisposed(source => source.ObserveSelect(transformSelector));
        // The list passed to Aggregate holds the values in the order the entities appear in the
        // query.
        return new(this, values.DisposeWhenDependentDisposed(source => source.ObserveAggregate(list => Aggregate(list, scope, scalarMode))));
    }

    /// <summary>
    /// The entities of a scope: those of a built-in type, or the list values of a trait.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private IObservableCollectionQuery<IDynamoEntity> QueryScopeEntities(IEntityScope scope) => scope switch
    {
        BuiltInEntityScope { BuiltInType: var builtInType } => QueryEntitiesOfType(builtInType),
        TraitEntityScope { TraitId: var traitId } => QueryEntitiesById(listValueById).DisposeWhenDependentDisposed(entities => entities.Where(entity => ((IDynamoListValue)entity).Trait.Id == traitId)),
        _ => throw new ArgumentOutOfRangeException(nameof(scope))
    };

    /// <summary>
    /// The entities of a value scope: one entity (while it exists), or those of an entity scope.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private IObservableCollectionQuery<IDynamoEntity> QueryValueScopeEntities(IValueScope scope) => scope switch
    {
        EntityValueScope { BuiltInType: var builtInType, Id: var id } => QueryEntitiesOfType(builtInType).DisposeWhenDependentDisposed(entities => entities.Where(entity => entity.Id == id)),
        EntitySetValueScope { EntityScope: var entityScope } => QueryScopeEntities(entityScope),
        _ => throw new ArgumentOutOfRangeException(nameof(scope))
    };

    /// <summary>
    /// Each built-in type reads its own by-id dictionary. A type not listed here throws instead of
    /// returning an empty query.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private IObservableCollectionQuery<IDynamoEntity> QueryEntitiesOfType(BuiltInType builtInType) => builtInType switch
    {
        BuiltInType.Person => QueryEntitiesById(personById),
        BuiltInType.WorkItem => QueryEntitiesById(workItemById),
        BuiltInType.Assignment => QueryEntitiesById(assignmentById),
        BuiltInType.TimeSlice => QueryEntitiesById(timeSliceById),
        BuiltInType.Trait => QueryEntitiesById(traitById),
        BuiltInType.ListValue => QueryEntitiesById(listValueById),
        _ => throw new ArgumentOutOfRangeException(nameof(builtInType))
    };

    /// <summary>
    /// A null predicate returns the given query itself with no extra stage, so nothing new is
    /// created that needs disposing.
    /// </summary>
    [return: DisposeWhenDiscarded]
    private static IObservableCollectionQuery<IDynamoEntity> Filter(IObservableCollectionQuery<IDynamoEntity> entities, Expression<Func<IDynamoEntity, bool>>? predicate) =>
        predicate is null ? entities : entities.DisposeWhenDependentDisposed(source => source.Where(predicate));

    /// <summary>
    /// Only the built-in type and the Id are kept. QueryValueScopeEntities later finds the entity
    /// again by Id, so the query empties if that entity leaves its collection.
    /// </summary>
    private static EntityValueScope GetEntityValueScope(IDynamoEntity entity) => new(BuiltInTypeOf(entity), entity.Id);

    /// <summary>
    /// The checks are tried in order, and the first interface the entity implements decides its
    /// type.
    /// </summary>
    private static BuiltInType BuiltInTypeOf(IDynamoEntity entity) => entity switch
    {
        IDynamoPerson => BuiltInType.Person,
        IDynamoWorkItem => BuiltInType.WorkItem,
        IDynamoAssignment => BuiltInType.Assignment,
        IDynamoTimeSlice => BuiltInType.TimeSlice,
        IDynamoTrait => BuiltInType.Trait,
        IDynamoListValue => BuiltInType.ListValue,
        _ => throw new ArgumentOutOfRangeException(nameof(entity))
    };

    /// <summary>
    /// Entities of a trait scope are that trait's list values, as QueryScopeEntities produces them,
    /// so any scope that is not built-in starts its measure path from IDynamoListValue.
    /// </summary>
    private static Type EntityTypeOf(IValueScope scope) => scope switch
    {
        EntityValueScope { BuiltInType: var builtInType } => EntityTypeOf(builtInType).AsT0,
        EntitySetValueScope { EntityScope: BuiltInEntityScope { BuiltInType: var builtInType } } => EntityTypeOf(builtInType).AsT0,
        _ => typeof(IDynamoListValue)
    };

    /// <summary>
    /// What an intrinsic value reads of an entity.
    /// </summary>
    private static Expression<Func<IDynamoEntity, object?>> IntrinsicValueSelector(IntrinsicValue intrinsicValue) => intrinsicValue switch
    {
        IntrinsicValue.PersonId or IntrinsicValue.WorkItemId or IntrinsicValue.AssignmentId or IntrinsicValue.TimeSliceId or IntrinsicValue.TraitId or IntrinsicValue.ListValueId => entity => entity.Id,
        IntrinsicValue.PersonTimedSlice => entity => ((IDynamoPerson)entity).TimedSlice,
        IntrinsicValue.AssignmentPerson => entity => ((IDynamoAssignment)entity).Person,
        IntrinsicValue.AssignmentWorkItem => entity => ((IDynamoAssignment)entity).WorkItem,
        IntrinsicValue.TimeSliceAssignment => entity => ((IDynamoTimeSlice)entity).Assignment,
        IntrinsicValue.TimeSliceRange => entity => ((IDynamoTimeSlice)entity).Range,
        IntrinsicValue.TimeSliceRangeEnd => entity => ((IDynamoTimeSlice)entity).Range.End,
        IntrinsicValue.TimeSliceRangeLength => entity => ((IDynamoTimeSlice)entity).Range.Length,
        IntrinsicValue.TimeSliceRangeStart => entity => ((IDynamoTimeSlice)entity).Range.Start,
        IntrinsicValue.TraitSubject => entity => TraitSubjectOf(((IDynamoTrait)entity).Subject),
        IntrinsicValue.TraitDataType => entity => ((IDynamoTrait)entity).DataType,
        IntrinsicValue.ListValueTrait => entity => ((IDynamoListValue)entity).Trait,
        _ => throw new ArgumentOutOfRangeException(nameof(intrinsicValue))
    };

    /// <summary>
    /// What a trait value query reads of an entity: the value of its trait value for the trait, read
    /// through the entity's observed list for the trait, so a value created, changed or deleted later
    /// is seen.
    /// </summary>
    internal Expression<Func<IDynamoEntity, object?>> TraitValueSelector(IDynamoTrait trait) =>
        entity => observedTraitValuesByEntityAndTrait.Get(ValueTuple.Create(entity, trait)).OfType<IDynamoTraitValue>().Select(traitValue => traitValue.Value).FirstOrDefault();

    /// <summary>
    /// The steps from entities of a type to the related entities of a measure's subject.
    /// </summary>
    internal IEnumerable<Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntity>>>> MeasurePath(Type from, OneOf<Type, IDynamoTrait> subject)
    {
        // A trait subject gives a single step whatever the starting type. Otherwise the subject's
        // Type becomes the target type.
        if (subject.TryPickT1(out var trait, out var to))
        {
            // Reads the entity's observed trait values for the trait and keeps only values that
            // are list values. An entity with no such value contributes no entities.
            yield return entity => observedTraitValuesByEntityAndTrait.Get(ValueTuple.Create(entity, trait)).OfType<IDynamoTraitValue>().Select(traitValue => traitValue.Value).OfType<IDynamoListValue>();
            // Ends here so the type-to-type rules below are never applied to a trait subject.
            yield break;
        }
        // Measuring the scope's own type needs no step: the measure runs directly on the scope's
        // entities.
        if (from == to)
            yield break;
        // A time slice first climbs to its assignment and then goes on as if starting from
        // assignments. For example, time slice to person is slice, then assignment, then person.
        // Time slice to assignment ends after this one step, because from then equals to and
        // nothing below matches.
        if (from == typeof(IDynamoTimeSlice))
        {
            // Each parent reference is wrapped in a one-element array so that SelectMany can
            // flatten it like a collection of children.
            yield return entity => new IDynamoEntity[] { ((IDynamoTimeSlice)entity).Assignment };
            // Reassigning from lets the assignment rules below continue the path.
            from = typeof(IDynamoAssignment);
        }
        // Assignments go up to their person or work item, or down to their time slices. Any pair
        // not matched below and still different, such as person to work item, throws.
        if (from == typeof(IDynamoAssignment) && to == typeof(IDynamoPerson))
            yield return entity => new IDynamoEntity[] { ((IDynamoAssignment)entity).Person };
        else if (from == typeof(IDynamoAssignment) && to == typeof(IDynamoWorkItem))
            yield return entity => new IDynamoEntity[] { ((IDynamoAssignment)entity).WorkItem };
        else if (from == typeof(IDynamoAssignment) && to == typeof(IDynamoTimeSlice))
            yield return entity => ObservedChildren(timeSlicesByAssignment, (IDynamoAssignment)entity);
        else if ((from == typeof(IDynamoPerson) || from == typeof(IDynamoWorkItem)) && (to == typeof(IDynamoAssignment) || to == typeof(IDynamoTimeSlice)))
        {
            // One lambda serves both person and work item scopes by testing the entity's runtime
            // type, so the path stays the same for either starting type.
            yield return entity => entity is IDynamoPerson ? ObservedChildren(assignmentsByPerson, (IDynamoPerson)entity) : ObservedChildren(assignmentsByWorkItem, (IDynamoWorkItem)entity);
            // Reaching time slices from a person or work item adds a second step, from the
            // assignments just reached.
            if (to == typeof(IDynamoTimeSlice))
                yield return entity => ObservedChildren(timeSlicesByAssignment, (IDynamoAssignment)entity);
        }
        else if (from != to)
            throw new ArgumentException($"Entities of {to.Name} do not go with entities of {from.Name}.", nameof(subject));
    }

    /// <summary>
    /// The children of a parent, as the live collection the core keeps (made empty for a parent
    /// with none yet, so a query can follow it).
    /// </summary>
    private IEnumerable<IDynamoEntity> ObservedChildren<TParent, TChild>(Dictionary<TParent, System.Collections.ObjectModel.ObservableCollection<TChild>> childrenByParent, TParent parent)
        where TParent : notnull where TChild : IDynamoEntity
    {
        // The lock is taken on the dictionary itself and covers the lookup and the possible add
        // together.
        lock (childrenByParent)
        {
            // A parent with no entry gets a new empty collection, which is stored. Repeated calls
            // for the same parent therefore return the same instance.
            if (!childrenByParent.TryGetValue(parent, out var children))
                childrenByParent.Add(parent, children = []);
            // The stored collection itself is returned, not a copy. This lets a query follow the
            // changes made to it.
            return (IEnumerable<IDynamoEntity>)children;
        }
    }

    /// <summary>
    /// Any type not listed falls through to ListValue. A trait subject becomes a trait subject
    /// identified by the trait's Id.
    /// </summary>
    private static ITraitSubject TraitSubjectOf(OneOf<Type, IDynamoTrait> subject) =>
        subject.Match<ITraitSubject>(type => new BuiltInTraitSubject(
            type == typeof(IDynamoPerson) ? BuiltInType.Person
            : type == typeof(IDynamoWorkItem) ? BuiltInType.WorkItem
            : type == typeof(IDynamoAssignment) ? BuiltInType.Assignment
            : type == typeof(IDynamoTimeSlice) ? BuiltInType.TimeSlice
            : type == typeof(IDynamoTrait) ? BuiltInType.Trait
            : BuiltInType.ListValue), trait => new TraitTraitSubject(trait.Id));

    /// <summary>
    /// The value of a value query: for one entity, its value; for a set of entities, the list of
    /// their values, or the scalar the mode works out of them.
    /// </summary>
    private static object? Aggregate(IReadOnlyList<object?> values, IValueScope scope, QueryScalarMode scalarMode)
    {
        // In Values mode, a single-entity scope yields its first value, or null when the entity is
        // gone. A set scope yields the list itself.
        if (scalarMode is QueryScalarMode.Values)
            return scope is EntityValueScope ? values.FirstOrDefault() : values;
        // Nulls are dropped before any scalar is worked out. Every mode below sees only present
        // values, and an all-null list behaves like an empty one.
        var present = values.Where(value => value is not null).Select(value => value!).ToList();
        // Only the modes listed here return from the switch. Any other mode falls through to the
        // spread calculation below.
        switch (scalarMode)
        {
            // Returns the first non-null value in list order, or null when there is none.
            case QueryScalarMode.First:
                return present.FirstOrDefault();
            // Counts only non-null values, as a long. An empty list gives 0, not null.
            case QueryScalarMode.Count:
                return (long)present.Count;
            // Compares through Comparer<object>.Default, so the values must be comparable with one
            // another. An empty list gives null.
            case QueryScalarMode.Min:
                return present.Count == 0 ? null : present.Min(Comparer<object>.Default);
            case QueryScalarMode.Max:
                return present.Count == 0 ? null : present.Max(Comparer<object>.Default);
            // The type of the first value picks the arithmetic. For example, 90 minutes and 30
            // minutes sum in ticks to 2 hours. An empty list, or a first value of another type,
            // gives null rather than zero.
            case QueryScalarMode.Sum:
                return present.FirstOrDefault() switch
                {
                    TimeSpan => TimeSpan.FromTicks(present.Sum(value => ((TimeSpan)value).Ticks)),
                    long => present.Sum(value => (long)value),
                    decimal => present.Sum(value => (decimal)value),
                    double => present.Sum(Convert.ToDouble),
                    _ => null
                };
            // Longs are averaged as doubles, so 1 and 2 give 1.5. For lengths of time, the average
            // in ticks is truncated to whole ticks. An empty list gives null.
            case QueryScalarMode.Average:
                return present.FirstOrDefault() switch
                {
                    TimeSpan => TimeSpan.FromTicks((long)present.Average(value => ((TimeSpan)value).Ticks)),
                    decimal => present.Average(value => (decimal)value),
                    long or double => present.Average(Convert.ToDouble),
                    _ => null
                };
        }
        // The spread of the values: numbers as they are, lengths of time in ticks.
        var numbers = present.Select(value => value is TimeSpan timeSpan ? timeSpan.Ticks : Convert.ToDouble(value)).ToList();
        // Sample modes divide by one less than the count, and population modes divide by the
        // count.
        var isSample = scalarMode is QueryScalarMode.StandardDeviationSample or QueryScalarMode.VarianceSample;
        // Returns null instead of dividing by zero: a sample needs two values, a population needs
        // one.
        if (numbers.Count < (isSample ? 2 : 1))
            return null;
        // For example, the values 2, 4 and 6 have a mean of 4.
        var mean = numbers.Average();
        // For 2, 4 and 6, the squared deviations sum to 8, so the population variance is 8/3,
        // about 2.67, and the sample variance is 8/2 = 4.
        var variance = numbers.Sum(number => (number - mean) * (number - mean)) / (numbers.Count - (isSample ? 1 : 0));
        // The standard deviation is the square root of the variance. The sample standard deviation
        // of 2, 4 and 6 is 2.
        var result = scalarMode is QueryScalarMode.StandardDeviationPopulation or QueryScalarMode.StandardDeviationSample ? Math.Sqrt(variance) : variance;
        // The is-or pattern binds to scalarMode only. A standard deviation of lengths of time is
        // turned back into a TimeSpan. A variance stays a double measured in squared ticks.
        return present[0] is TimeSpan && scalarMode is QueryScalarMode.StandardDeviationPopulation or QueryScalarMode.StandardDeviationSample ? TimeSpan.FromTicks((long)result) : result;
    }
}
