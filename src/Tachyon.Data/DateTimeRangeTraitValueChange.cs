/*
 * Records a date-range trait's old and new ranges, each taken as a separate nullable start and
 * end, and serializes them back as four nullable offsets.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DateTimeRangeTraitValueChange(
    DateTimeOffset? fromStart,
    DateTimeOffset? fromEnd,
    DateTimeOffset? toStart,
    DateTimeOffset? toEnd
) : ITraitValueChange
{
    /// <summary>
    /// A side becomes a range only when both its start and its end are present. For example,
    /// fromStart set with fromEnd null makes FromValue, FromStart and FromEnd all null.
    /// </summary>
    [IgnoreMember] private readonly DateTimeOffsetRange? fromValue = fromStart is not null && fromEnd is not null ? new DateTimeOffsetRange(fromStart.Value, fromEnd.Value) : null;
    [IgnoreMember] private readonly DateTimeOffsetRange? toValue = toStart is not null && toEnd is not null ? new DateTimeOffsetRange(toStart.Value, toEnd.Value) : null;

    [Key(0)] public DataType Type => DataType.DateTimeRange;
    [Key(1)] public DateTimeOffset? FromStart => fromValue?.Start;
    [Key(2)] public DateTimeOffset? FromEnd => fromValue?.End;
    [Key(3)] public DateTimeOffset? ToStart => toValue?.Start;
    [Key(4)] public DateTimeOffset? ToEnd => toValue?.End;
    [IgnoreMember] public DateTimeOffsetRange? FromValue => fromValue;
    [IgnoreMember] public DateTimeOffsetRange? ToValue => toValue;
}
