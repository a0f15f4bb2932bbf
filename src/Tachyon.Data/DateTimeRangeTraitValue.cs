/*
 * Date-range trait value that keeps a DateTimeOffsetRange but serializes only its Start and End,
 * at keys 1 and 2. Value exposes the range in memory.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DateTimeRangeTraitValue(
    DateTimeOffset start,
    DateTimeOffset end
) : ITraitValue
{
    [IgnoreMember] private DateTimeOffsetRange value = new(start, end);

    [Key(0)] public DataType Type => DataType.DateTimeRange;
    [Key(1)] public DateTimeOffset Start => value.Start;
    [Key(2)] public DateTimeOffset End => value.End;
    [IgnoreMember] public DateTimeOffsetRange Value => value;
}
