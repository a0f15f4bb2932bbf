namespace Tachyon.Services.Formulas;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

public interface IRuntimeFormulaNode : IEquatable<IRuntimeFormulaNode>
{
    Expression<Func<IDynamoEntity, object>> BuildExpression(FormulaExpressionBuildingOptions options);

    /// <summary>
    /// Ordering with no entity labels passes a factory returning an empty list, so implementers
    /// never receive a null label source.
    /// </summary>
    Expression<Func<IDynamoEntity, IComparable>> BuildOrderingExpression(FormulaExpressionBuildingOptions options, bool descending) => BuildOrderingExpression(options, descending, getEntityLabels: () => []);

    /// <summary>
    /// The label factory is a delegate so labels are fetched only when the ordering expression
    /// actually needs them.
    /// </summary>
    Expression<Func<IDynamoEntity, IComparable>> BuildOrderingExpression(FormulaExpressionBuildingOptions options, bool descending, Func<IReadOnlyList<EntityOrderingLabel>> getEntityLabels);

    Expression<Func<IDynamoEntity, bool>> BuildPredicateExpression(FormulaExpressionBuildingOptions options);

    /// <summary>
    /// Takes the entity parameter from the caller so several conjuncts can share one parameter and
    /// be combined into a single predicate lambda.
    /// </summary>
    Expression BuildPredicateConjunctExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options);

    /// <summary>
    /// Each TryReplace method returns false when the node has nothing to substitute, and only a
    /// true result guarantees a non-null new node.
    /// </summary>
    bool TryReplaceEntity(IDynamoEntity entity, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode);

    bool TryReplaceParameter(Guid parameterId, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode);

    bool TryReplaceTrait(IDynamoTrait trait, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode);
}

/// <summary>
/// Base for runtime nodes; subclasses build a body against a caller-supplied entity parameter, and
/// the interface's lambda-returning builders are left to derive from it.
/// </summary>
public abstract class RuntimeFormulaNode : IRuntimeFormulaNode
{
    protected readonly IDynamoCore dynamoCore;
    protected readonly IFormatProvider formatProvider;

    static readonly MethodInfo isTrueMethodInfo = typeof(RuntimeFormulaNode).GetMethod(nameof(IsTrueValue), BindingFlags.Static | BindingFlags.NonPublic)!;
    static readonly ConstructorInfo orderingKeyConstructorInfo = typeof(OrderingKey).GetConstructor([typeof(object), typeof(bool)])!;

    protected RuntimeFormulaNode(IDynamoCore dynamoCore, IFormatProvider formatProvider)
    {
        this.dynamoCore = dynamoCore;
        this.formatProvider = formatProvider;
    }

    /// <summary>
    /// The type of the node's values, where it is known before the node is evaluated.
    /// </summary>
    public virtual Type? StaticType => null;

    /// <summary>
    /// Builds the node's value (as an object) for the entity, shared among callers with the same
    /// options.
    /// </summary>
    public Expression<Func<IDynamoEntity, object>> BuildExpression(FormulaExpressionBuildingOptions options) => this.GetSharedExpression(options);

    /// <summary>
    /// Orders by the node's value; an entity value a label selects is ordered by its label, and
    /// entities without a value come last either way.
    /// </summary>
    public Expression<Func<IDynamoEntity, IComparable>> BuildOrderingExpression(FormulaExpressionBuildingOptions options, bool descending, Func<IReadOnlyList<EntityOrderingLabel>> getEntityLabels)
    {
        var entity = Expression.Parameter(typeof(IDynamoEntity), "entity");
        var value = Expression.Variable(typeof(object), "value");
        Expression ordered = value;
        foreach (var label in getEntityLabels().Reverse())
        {
            var labelled = Expression.Convert(value, typeof(IDynamoEntity));
            ordered = Expression.Condition(Expression.AndAlso(Expression.TypeIs(value, typeof(IDynamoEntity)), Expression.Invoke(label.Selects, labelled)), Expression.Invoke(label.Label, labelled), ordered);
        }
        var body = Expression.Block([value], Expression.Assign(value, BuildExpression(entity, options)), Expression.New(orderingKeyConstructorInfo, ordered, Expression.Constant(descending)));
        return Expression.Lambda<Func<IDynamoEntity, IComparable>>(body, entity);
    }

    /// <summary>
    /// Holds for an entity when the node's value for it is true.
    /// </summary>
    public Expression<Func<IDynamoEntity, bool>> BuildPredicateExpression(FormulaExpressionBuildingOptions options)
    {
        var entity = Expression.Parameter(typeof(IDynamoEntity), "entity");
        return Expression.Lambda<Func<IDynamoEntity, bool>>(BuildPredicateConjunctExpression(entity, options), entity);
    }

    /// <inheritdoc/>
    public Expression BuildPredicateConjunctExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options) =>
        IsTrue(BuildExpression(entityParameterExpression, options));

    /// <inheritdoc/>
    public abstract bool Equals(IRuntimeFormulaNode? other);

    public override bool Equals(object? obj) => obj is IRuntimeFormulaNode other && Equals(other);

    public abstract override int GetHashCode();

    /// <summary>
    /// Builds the value of another node (as an object) against the same entity parameter.
    /// </summary>
    protected static Expression BuildArgumentExpression(IRuntimeFormulaNode node, ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options) =>
        node is RuntimeFormulaNode runtimeFormulaNode
            ? runtimeFormulaNode.BuildExpression(entityParameterExpression, options)
            : Expression.Invoke(node.BuildExpression(options), entityParameterExpression);

    /// <summary>
    /// Whether a value (as an object) is true.
    /// </summary>
    protected static Expression IsTrue(Expression value) => Expression.Call(isTrueMethodInfo, value);

    static bool IsTrueValue(object? value) => value is true;

    /// <summary>
    /// Compares values of the same type in their own order (the other way when descending), with
    /// no value last.
    /// </summary>
    sealed class OrderingKey(object? value, bool descending) : IComparable
    {
        readonly object? value = value;

        public int CompareTo(object? obj)
        {
            var other = (obj as OrderingKey)?.value;
            if (value is null || other is null)
                return value is null ? (other is null ? 0 : 1) : -1;
            var comparison = value.GetType() == other.GetType() ? Comparer<object>.Default.Compare(value, other) : string.CompareOrdinal(value.GetType().Name, other.GetType().Name);
            return descending ? -comparison : comparison;
        }
    }

    public abstract Expression BuildExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options);

    public abstract bool TryReplaceEntity(IDynamoEntity entity, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode);

    public abstract bool TryReplaceParameter(Guid parameterId, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode);

    public abstract bool TryReplaceTrait(IDynamoTrait trait, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode);
}

public static class RuntimeFormulaNodeExtensions
{
    /// <summary>
    /// The constructor is resolved once per type so built expressions can construct an
    /// InvalidOperationException with a message and inner exception without repeated reflection.
    /// </summary>
    static RuntimeFormulaNodeExtensions() => invalidOperationExceptionConstructorInfo = typeof(InvalidOperationException).GetConstructor([typeof(string), typeof(Exception)])!;

    private static readonly ConstructorInfo invalidOperationExceptionConstructorInfo;
    /// <summary>
    /// Caches built expressions per node and per options object; both tables hold their keys
    /// weakly, so entries vanish once a node or options instance is collected rather than keeping
    /// them alive.
    /// </summary>
    private static readonly ConditionalWeakTable<IRuntimeFormulaNode, ConditionalWeakTable<FormulaExpressionBuildingOptions, Expression<Func<IDynamoEntity, object>>>> sharedExpressions = [];

    /// <summary>
    /// Gets the lambda of a node's value for the options, building it the first time; a fault in
    /// evaluating it is raised as an InvalidOperationException naming the formula.
    /// </summary>
    public static Expression<Func<IDynamoEntity, object>> GetSharedExpression(this RuntimeFormulaNode node, FormulaExpressionBuildingOptions options) =>
        sharedExpressions.GetOrCreateValue(node).GetValue(options, options =>
        {
            var entity = Expression.Parameter(typeof(IDynamoEntity), "entity");
            var fault = Expression.Parameter(typeof(Exception), "fault");
            var body = Expression.TryCatch(
                Expression.Convert(node.BuildExpression(entity, options), typeof(object)),
                Expression.Catch(fault, Expression.Throw(Expression.New(invalidOperationExceptionConstructorInfo, Expression.Constant($"The formula {node} could not be evaluated."), fault), typeof(object))));
            return Expression.Lambda<Func<IDynamoEntity, object>>(body, entity);
        });
}
