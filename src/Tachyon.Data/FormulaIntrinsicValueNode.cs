/*
 * Formula leaf holding an intrinsic value, with the IntrinsicValue type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaIntrinsicValueNode(IntrinsicValue value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.IntrinsicValue;

    [Key(1)]
    public IntrinsicValue Value { get; } = value;
}
