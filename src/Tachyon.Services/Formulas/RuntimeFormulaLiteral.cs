/*
 * Holds a formula constant together with the stored node it was built from, and compiles it to a
 * constant expression typed as object. Equality and hashing go by the value alone. The three
 * replacement overrides differ only in how they match a reference and which method they forward to
 * on a quoted node, so they all share TryReplace. A successful replacement always builds a new
 * literal, and this instance is never changed.
 */
namespace Tachyon.Services.Formulas;

using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

/// <summary>
///     Represents a runtime <see cref="ITachyonFormulaLiteral"/>.
/// </summary>
public class RuntimeFormulaLiteral
    : RuntimeFormulaNode,
    IRuntimeFormulaLiteral
{
    /// <summary>
    /// Value is readonly and set by the constructor; a quoted formula's value is its runtime node.
    /// </summary>
    readonly object value;

    /// <summary>
    /// The node is kept apart from the value, so replacement can still test what the literal was
    /// made from when the value is a quoted runtime node rather than a plain constant.
    /// </summary>
    public RuntimeFormulaLiteral(IDynamoCore dynamoCore, IFormatProvider formatProvider, object value, IFormulaNode node) : base(dynamoCore, formatProvider)
    {
        this.value = value;
        Node = node;
    }

    /// <summary>
    /// The stored node the literal was made from.
    /// </summary>
    public IFormulaNode Node { get; }

    /// <inheritdoc/>
    public override Type? StaticType => value is IRuntimeFormulaNode ? null : value?.GetType();

    /// <inheritdoc/>
    public override Expression BuildExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options) =>
        Expression.Constant(value, typeof(object));

    /// <inheritdoc/>
    public override bool Equals(IRuntimeFormulaNode? other) => other is IRuntimeFormulaLiteral literal && Equals(literal);

    /// <inheritdoc/>
    public bool Equals(IRuntimeFormulaLiteral? other) => other is not null && Equals(value, other.Value);

    /// <inheritdoc/>
    public override int GetHashCode() => value?.GetHashCode() ?? 0;

    /// <inheritdoc/>
    public override string ToString() => value?.ToString() ?? string.Empty;

    /// <summary>
    /// A reference to the entity becomes a reference with an empty id, which stands for an entity
    /// not chosen yet.
    /// </summary>
    public override bool TryReplaceEntity(IDynamoEntity entity, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) =>
        TryReplace(node => node is FormulaGuidNode { BuiltInType: not null, Guid: var id } && id == entity.Id, (quoted, out replaced) => quoted.TryReplaceEntity(entity, lifetimeScope, out replaced), out newNode);

    /// <inheritdoc cref="TryReplaceEntity"/>
    public override bool TryReplaceParameter(Guid parameterId, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) =>
        TryReplace(node => node is FormulaGuidNode { BuiltInType: null, Guid: var id } && id == parameterId, (quoted, out replaced) => quoted.TryReplaceParameter(parameterId, lifetimeScope, out replaced), out newNode);

    /// <inheritdoc cref="TryReplaceEntity"/>
    public override bool TryReplaceTrait(IDynamoTrait trait, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) =>
        TryReplace(node => node is FormulaGuidNode { BuiltInType: BuiltInType.Trait, Guid: var id } && id == trait.Id, (quoted, out replaced) => quoted.TryReplaceTrait(trait, lifetimeScope, out replaced), out newNode);

    /// <summary>
    /// A custom delegate is needed here because Func cannot declare an out parameter. Each override
    /// supplies a lambda that forwards to the matching TryReplace method on the quoted node.
    /// </summary>
    delegate bool QuotedReplacement(IRuntimeFormulaNode quoted, [NotNullWhen(true)] out IRuntimeFormulaNode? replaced);

    /// <summary>
    /// A quoted node is tried first, and the reference test on Node runs only if that fails. For
    /// example, with a trait whose id is X and a Node of FormulaGuidNode(Trait, X), the result
    /// holds Guid.Empty and a new FormulaGuidNode(Trait, Guid.Empty) that keeps the built-in type.
    /// </summary>
    bool TryReplace(Func<IFormulaNode, bool> refersTo, QuotedReplacement replaceQuoted, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode)
    {
        // When the quoted node is rewritten, the new literal wraps the replaced node but keeps the
        // original Node.
        if (value is IRuntimeFormulaNode quoted && replaceQuoted(quoted, out var replaced))
            newNode = new RuntimeFormulaLiteral(dynamoCore, formatProvider, replaced, Node);
        else if (refersTo(Node) && Node is FormulaGuidNode { BuiltInType: var builtInType })
            newNode = new RuntimeFormulaLiteral(dynamoCore, formatProvider, Guid.Empty, new FormulaGuidNode(builtInType, Guid.Empty));
        else
            newNode = null;
        // Returns true exactly when a new literal was built.
        return newNode is not null;
    }

    /// <inheritdoc/>
    public object Value { get => value; }
}
