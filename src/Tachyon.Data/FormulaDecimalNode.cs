/*
 * Formula leaf holding a constant decimal, with the Decimal type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaDecimalNode(decimal value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Decimal;

    [Key(1)]
    public decimal Value { get; } = value;
}
