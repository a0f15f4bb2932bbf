/*
 * Turns an intrinsic value into an expression that reads it from the entity a formula is evaluated
 * for. BuildExpression casts the entity parameter to the interface of the value's owning built-in
 * type, reads an Id, a related entity or a property of the time slice's range, and boxes the
 * result. A trait's subject becomes an ITraitSubject through TraitSubjectOf, which reverses the
 * mapping in GetEntityInterface. Nodes are equal when their intrinsic values are equal.
 * Substitution never applies.
 */
namespace Tachyon.Services.Formulas;

using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using Autofac;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

/// <summary>
/// A runtime intrinsic value: read from the entity a formula is evaluated for, through the entity's
/// own properties, so an observer sees them change.
/// </summary>
public class RuntimeFormulaIntrinsicValue(IDynamoCore dynamoCore, IFormatProvider formatProvider, IntrinsicValue intrinsicValue) : RuntimeFormulaNode(dynamoCore, formatProvider)
{
    /// <summary>
    /// Resolved once, so building each TraitSubject expression does not repeat the reflection.
    /// </summary>
    static readonly MethodInfo traitSubjectOfMethodInfo = typeof(RuntimeFormulaIntrinsicValue).GetMethod(nameof(TraitSubjectOf), BindingFlags.Static | BindingFlags.NonPublic)!;

    /// <summary>
    /// The intrinsic value.
    /// </summary>
    public IntrinsicValue IntrinsicValue { get; } = intrinsicValue;

    /// <inheritdoc/>
    public override Type? StaticType => FormulaChecker.GetIntrinsicValueType(IntrinsicValue).Type is var type && type != typeof(object) ? type : null;

    /// <summary>
    /// Gets the interface of the graph's entities of a built-in type.
    /// </summary>
    public static Type GetEntityInterface(BuiltInType builtInType) => builtInType switch
    {
        BuiltInType.Person => typeof(IDynamoPerson),
        BuiltInType.WorkItem => typeof(IDynamoWorkItem),
        BuiltInType.Assignment => typeof(IDynamoAssignment),
        BuiltInType.TimeSlice => typeof(IDynamoTimeSlice),
        BuiltInType.Trait => typeof(IDynamoTrait),
        _ => typeof(IDynamoListValue)
    };

    /// <inheritdoc/>
    public override Expression BuildExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options)
    {
        // If the entity is not of the owner's interface, this Convert throws InvalidCastException
        // when the expression runs, not when it is built.
        var entity = Expression.Convert(entityParameterExpression, GetEntityInterface(FormulaChecker.GetIntrinsicValueOwner(IntrinsicValue)));
        // Id values are read through IDynamoEntity.Id, so the six Id cases share one property. The
        // range cases read Start, End or Length from the slice's current Range each time.
        Expression value = IntrinsicValue switch
        {
            IntrinsicValue.PersonId or IntrinsicValue.WorkItemId or IntrinsicValue.AssignmentId or IntrinsicValue.TimeSliceId or IntrinsicValue.TraitId or IntrinsicValue.ListValueId =>
                Expression.Property(Expression.Convert(entity, typeof(IDynamoEntity)), nameof(IDynamoEntity.Id)),
            IntrinsicValue.PersonTimedSlice => Expression.Property(entity, nameof(IDynamoPerson.TimedSlice)),
            IntrinsicValue.AssignmentPerson => Expression.Property(entity, nameof(IDynamoAssignment.Person)),
            IntrinsicValue.AssignmentWorkItem => Expression.Property(entity, nameof(IDynamoAssignment.WorkItem)),
            IntrinsicValue.TimeSliceAssignment => Expression.Property(entity, nameof(IDynamoTimeSlice.Assignment)),
            IntrinsicValue.TimeSliceRange => Expression.Property(entity, nameof(IDynamoTimeSlice.Range)),
            IntrinsicValue.TimeSliceRangeEnd => Expression.Property(Expression.Property(entity, nameof(IDynamoTimeSlice.Range)), nameof(DateTimeOffsetRange.End)),
            IntrinsicValue.TimeSliceRangeLength => Expression.Property(Expression.Property(entity, nameof(IDynamoTimeSlice.Range)), nameof(DateTimeOffsetRange.Length)),
            IntrinsicValue.TimeSliceRangeStart => Expression.Property(Expression.Property(entity, nameof(IDynamoTimeSlice.Range)), nameof(DateTimeOffsetRange.Start)),
            IntrinsicValue.TraitSubject => Expression.Call(traitSubjectOfMethodInfo, Expression.Property(entity, nameof(IDynamoTrait.Subject))),
            IntrinsicValue.TraitDataType => Expression.Property(entity, nameof(IDynamoTrait.DataType)),
            IntrinsicValue.ListValueTrait => Expression.Property(entity, nameof(IDynamoListValue.Trait)),
            _ => throw new NotSupportedException($"intrinsic value {IntrinsicValue} cannot be evaluated")
        };
        // Boxed so every node yields object, whatever its value type.
        return Expression.Convert(value, typeof(object));
    }

    /// <inheritdoc/>
    public override bool Equals(IRuntimeFormulaNode? other) => other is RuntimeFormulaIntrinsicValue intrinsic && intrinsic.IntrinsicValue == IntrinsicValue;

    /// <inheritdoc/>
    public override int GetHashCode() => IntrinsicValue.GetHashCode();

    /// <inheritdoc/>
    public override string ToString() => IntrinsicValue.ToString();

    /// <summary>
    /// An intrinsic value refers to no entity, parameter or trait, so it has nothing to substitute.
    /// </summary>
    public override bool TryReplaceEntity(IDynamoEntity entity, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) => (newNode = null) is not null;

    /// <inheritdoc cref="TryReplaceEntity"/>
    public override bool TryReplaceParameter(Guid parameterId, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) => (newNode = null) is not null;

    /// <inheritdoc cref="TryReplaceEntity"/>
    public override bool TryReplaceTrait(IDynamoTrait trait, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) => (newNode = null) is not null;

    /// <summary>
    /// A type maps back to the first built-in type whose interface equals it. Because every
    /// unlisted type maps to IDynamoListValue, that interface resolves to the first such enum
    /// member. A type that matches none makes First throw InvalidOperationException. A trait
    /// becomes a subject by its id.
    /// </summary>
    static ITraitSubject TraitSubjectOf(OneOf<Type, IDynamoTrait> subject) =>
        subject.Match<ITraitSubject>(type => new BuiltInTraitSubject(Enum.GetValues<BuiltInType>().First(builtInType => GetEntityInterface(builtInType) == type)), trait => new TraitTraitSubject(trait.Id));
}
