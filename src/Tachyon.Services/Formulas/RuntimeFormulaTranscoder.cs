/*
 * Converts between stored formula trees and runtime nodes that can build expressions. Materialize
 * walks a stored tree recursively. Function calls, intrinsic values and quoted formulas become
 * their runtime counterparts, and every other recognised kind becomes a literal that holds the
 * stored node's value together with the stored node itself. Dematerialize walks back, rebuilding
 * calls from their dematerialized arguments and handing back each literal's kept node. Both throw
 * ArgumentOutOfRangeException on a node kind they do not match.
 */
namespace Tachyon.Services.Formulas;

using System.Globalization;
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

public interface IRuntimeFormulaTranscoder
{
    IFormulaNode Dematerialize(IRuntimeFormulaNode runtimeFormulaNode);

    IRuntimeFormulaNode Materialize(IFormulaNode formulaNode);
}

public class RuntimeFormulaTranscoder : IRuntimeFormulaTranscoder
{
    private readonly IDynamoEntityLookup dynamoEntityLookup;
    /// <summary>
    /// Scope from which Materialize resolves IDynamoCore for every node and IClock for each
    /// function call.
    /// </summary>
    private readonly ILifetimeScope lifetimeScope;

    public RuntimeFormulaTranscoder(IDynamoEntityLookup dynamoEntityLookup, ILifetimeScope lifetimeScope)
    {
        this.dynamoEntityLookup = dynamoEntityLookup;
        this.lifetimeScope = lifetimeScope;
    }

    /// <summary>
    /// Gives back the stored node a runtime node was made from, with what was substituted in it.
    /// </summary>
    public IFormulaNode Dematerialize(IRuntimeFormulaNode runtimeFormulaNode) => runtimeFormulaNode switch
    {
        IRuntimeFormulaFunctionCall call => new FormulaFunctionCallNode(call.FormulaFunction, [.. call.Arguments.Select(Dematerialize)]),
        RuntimeFormulaIntrinsicValue intrinsicValue => new FormulaIntrinsicValueNode(intrinsicValue.IntrinsicValue),
        RuntimeFormulaLiteral { Value: IRuntimeFormulaNode quoted } => new FormulaFormulaNode(Dematerialize(quoted)),
        RuntimeFormulaLiteral literal => literal.Node,
        _ => throw new ArgumentOutOfRangeException(nameof(runtimeFormulaNode))
    };

    /// <summary>
    /// Makes the runtime node of a stored node, evaluated against the workspace's graph and clock.
    /// </summary>
    public IRuntimeFormulaNode Materialize(IFormulaNode formulaNode)
    {
        // Resolved again on every recursive call, so each node in the tree gets what the scope
        // returns at that moment.
        var dynamoCore = lifetimeScope.Resolve<IDynamoCore>();
        // The culture current at materialization is stored in the node, so a later change of the
        // thread's culture does not change this node.
        var formatProvider = CultureInfo.CurrentCulture;
        // A quote keeps both its materialized inner tree, as the literal's value, and the quote
        // node itself. For a plain value, such as a FormulaLongNode whose Value is 5, the literal
        // holds a boxed 5 plus the original node, which Dematerialize returns unchanged.
        return formulaNode switch
        {
            FormulaFunctionCallNode call => new RuntimeFormulaFunctionCall(dynamoCore, formatProvider, lifetimeScope.Resolve<IClock>(), call.FormulaFunction, call.Parameters.Select(Materialize)),
            FormulaIntrinsicValueNode intrinsicValue => new RuntimeFormulaIntrinsicValue(dynamoCore, formatProvider, intrinsicValue.Value),
            FormulaFormulaNode quote => new RuntimeFormulaLiteral(dynamoCore, formatProvider, Materialize(quote.Value), quote),
            _ => new RuntimeFormulaLiteral(dynamoCore, formatProvider, formulaNode switch
            {
                FormulaBooleanNode node => node.Value,
                FormulaDateTimeNode node => node.Value,
                FormulaDateTimeRangeNode node => node.Value,
                FormulaDecimalNode node => node.Value,
                FormulaDoubleNode node => node.Value,
                FormulaEntityScopeNode node => node.Value,
                FormulaGuidNode node => node.Guid,
                FormulaLongNode node => node.Value,
                FormulaStringNode node => node.Value,
                FormulaSubjectNode node => node.Value,
                FormulaTimeSpanNode node => node.Value,
                _ => throw new ArgumentOutOfRangeException(nameof(formulaNode))
            }, formulaNode)
        };
    }
}
