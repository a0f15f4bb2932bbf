/*
 * Formula leaf for a date-time range, serialized as type tag, start and end at keys 0, 1 and 2.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaDateTimeRangeNode(DateTimeOffset start, DateTimeOffset end) : IFormulaNode
{
    [Key(2)]
    public DateTimeOffset End { get; } = end;

    [Key(1)]
    public DateTimeOffset Start { get; } = start;

    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.DateTimeRange;

    /// <summary>
    /// Built from start and end at construction and not serialized, because those two keys already
    /// carry it.
    /// </summary>
    [IgnoreMember]
    public DateTimeOffsetRange Value { get; } = new(start, end);
}
