/*
 * Formula node that applies a function to an ordered list of child nodes, serialized as tag,
 * function and parameters at keys 0, 1 and 2.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaFunctionCallNode(FormulaFunction formulaFunction, IReadOnlyList<IFormulaNode> parameters) : IFormulaNode
{
    [Key(1)]
    public FormulaFunction FormulaFunction { get; } = formulaFunction;

    [Key(2)]
    public IReadOnlyList<IFormulaNode> Parameters { get; } = parameters;

    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.FunctionCall;
}
