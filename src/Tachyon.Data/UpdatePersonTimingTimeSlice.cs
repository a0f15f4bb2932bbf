using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Change time-slice-assignment to which a person's timing is pinned.
/// </summary>
[MessagePackObject]
public class UpdatePersonTimingTimeSlice : IDynamoChangeSet
{
    /// <param name="personId">Person to have pinned to a new time-slice-assignment.</param>
    /// <param name="fromTimingTimeSliceId">Previous pinning time-slice ID (<see langword="null"/> = automatically derived, not pinned).</param>
    /// <param name="toTimingTimeSliceId">New pinning time-slice ID (<see langword="null"/> = automatically derived, not pinned).</param>
    public UpdatePersonTimingTimeSlice(Guid personId, Guid? fromTimingTimeSliceId, Guid? toTimingTimeSliceId)
    {
        // Both the previous and the new pin are kept, so the change can be compared against the
        // current pin or reversed. A null on either side means the timing is derived rather than
        // pinned, so null to id pins and id to null unpins.
        PersonId = personId;
        FromTimingTimeSliceId = fromTimingTimeSliceId;
        ToTimingTimeSliceId = toTimingTimeSliceId;
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdatePersonTimingTimeSlice"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdatePersonTimingTimeSlice;

    /// <summary>
    /// Identifier for the person to have pinned to a new time-slice-assignment.
    /// </summary>
    [Key(1)]
    public Guid PersonId { get; }

    ///  <summary>
    /// Previous pinning time-slice identifier (<see langword="null"/> = automatically derived, not pinned).
    ///  </summary>
    [Key(2)]
    public Guid? FromTimingTimeSliceId { get; }

    ///  <summary>
    /// New pinning time-slice identifier (<see langword="null"/> = automatically derived, not pinned).
    ///  </summary>
    [Key(3)]
    public Guid? ToTimingTimeSliceId { get; }
}
