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
}
