/*
 * Formula leaf holding a constant date-time offset, with the DateTime type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaDateTimeNode(DateTimeOffset value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.DateTime;

    [Key(1)]
    public DateTimeOffset Value { get; } = value;
}
