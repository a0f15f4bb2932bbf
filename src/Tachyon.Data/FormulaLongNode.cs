/*
 * Formula leaf holding a constant long, with the Long type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaLongNode(long value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Long;

    [Key(1)]
    public long Value { get; } = value;
}
