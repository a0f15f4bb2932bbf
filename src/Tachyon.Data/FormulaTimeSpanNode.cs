/*
 * Formula leaf holding a constant time span, with the TimeSpan type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaTimeSpanNode(TimeSpan value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.TimeSpan;

    [Key(1)]
    public TimeSpan Value { get; } = value;
}
