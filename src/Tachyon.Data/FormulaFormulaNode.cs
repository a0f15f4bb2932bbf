/*
 * Formula node whose value is another formula node, nesting a subtree under the Formula type tag.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaFormulaNode(IFormulaNode value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Formula;

    [Key(1)]
    public IFormulaNode Value { get; } = value;
}
