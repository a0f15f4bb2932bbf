using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Change range of a time-slice.
/// </summary>
[MessagePackObject]
public class UpdateTimeSliceRange : IDynamoChangeSet
{
    /// <param name="timeSliceId">Time-slice to be resized.</param>
    /// <param name="fromStart">Start of date-time range prior to update.</param>
    /// <param name="fromEnd">End of date-time range prior to update.</param>
    /// <param name="toStart">Start of date-time range after update.</param>
    /// <param name="toEnd">End of date-time range after update.</param>
    public UpdateTimeSliceRange(
        Guid timeSliceId,
        DateTimeOffset fromStart, DateTimeOffset fromEnd,
        DateTimeOffset toStart, DateTimeOffset toEnd)
    {
        // The ranges are built here and only their four endpoints are serialized under keys 2 to
        // 5. The ignored range properties are rebuilt from those endpoints, so the key order of
        // the endpoints must not change.
        TimeSliceId = timeSliceId;
        // The old range is kept so the resize can be checked against current state or reversed.
        // For example, moving a slice from 09:00–12:00 to 09:00–13:00 records both ranges.
        FromValue = new DateTimeOffsetRange(fromStart, fromEnd);
        ToValue = new DateTimeOffsetRange(toStart, toEnd);
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdateTimeSliceRange"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdateTimeSliceRange;

    /// <summary>
    /// Identifier of the time-slice to be resized.
    /// </summary>
    [Key(1)]
    public Guid TimeSliceId { get; }

    /// <summary>
    /// Start of date-time range prior to update.
    /// </summary>
    [Key(2)]
    public DateTimeOffset FromStart => FromValue.Start;

    /// <summary>
    /// End of date-time range prior to update.
    /// </summary>
    [Key(3)]
    public DateTimeOffset FromEnd => FromValue.End;

    /// <summary>
    /// Start of date-time range after update.
    /// </summary>
    [Key(4)]
    public DateTimeOffset ToStart => ToValue.Start;

    /// <summary>
    /// End of date-time range after update.
    /// </summary>
    [Key(5)]
    public DateTimeOffset ToEnd => ToValue.End;

    /// <summary>
    /// Date-time range prior to update.
    /// </summary>
    [IgnoreMember]
    public DateTimeOffsetRange FromValue { get; }

    /// <summary>
    /// Date-time range after update.
    /// </summary>
    [IgnoreMember]
    public DateTimeOffsetRange ToValue { get; }
}
