using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Represents the person's assignments that are not completed or terminated.
/// Assignments are included based on the status of their items. An assignment
/// with no work items is considered active.
/// </summary>
[MessagePackObject]
public class ActiveAssignmentsViewDomain : IViewDomain
{
    /// <summary>
    /// Constant discriminator; the view domain carries no other state, so every instance selects
    /// the same set of active assignments.
    /// </summary>
    [Key(0)] public ViewDomainType Type => ViewDomainType.ActiveAssignments;
}
