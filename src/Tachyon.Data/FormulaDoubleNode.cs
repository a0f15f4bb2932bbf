/*
 * Formula leaf holding a constant double, with the Double type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaDoubleNode(double value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Double;

    [Key(1)]
    public double Value { get; } = value;
}
