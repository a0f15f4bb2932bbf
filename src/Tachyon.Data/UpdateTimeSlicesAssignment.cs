using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Move time-slices between time-slice assignments.
/// </summary>
[MessagePackObject]
public class UpdateTimeSlicesAssignment : IDynamoChangeSet
{
    /// <param name="timeSliceIds">Identifiers of the time-slices to be moved.</param>
    /// <param name="fromAssignmentId">Ineligible for assignment to new assignment (can't derived time-slice from self!
    ///                                ).
    ///                                </param>
    /// <param name="toAssignmentId">Time-slice assignment to which to move the time-slices.</param>
    public UpdateTimeSlicesAssignment(
        IReadOnlyList<Guid> timeSliceIds,
        Guid fromAssignmentId,
        Guid toAssignmentId)
    {
        // The listed slices leave one assignment and join another. The list is stored as passed,
        // so duplicates or an empty list reach whatever applies the command. The from-assignment
        // is recorded so the move can be reversed.
        TimeSliceIds = timeSliceIds;
        FromAssignmentId = fromAssignmentId;
        ToAssignmentId = toAssignmentId;
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdateTimeSlicesAssignment"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdateTimeSlicesAssignment;

    /// <summary>
    /// Identifiers of the time-slices to be moved.
    /// </summary>
    [Key(1)]
    public IReadOnlyList<Guid> TimeSliceIds { get; }

    /// <summary>
    /// Ineligible for assignment to new assignment (can't derived time-slice from self!).
    /// </summary>
    [Key(2)]
    public Guid FromAssignmentId { get; }

    /// <summary>
    /// Time-slice assignment to which to move the time-slices.
    /// </summary>
    [Key(3)]
    public Guid ToAssignmentId { get; }
}
