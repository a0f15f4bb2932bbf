/*
 * Change set carrying new assignments alongside a separate list of assignment ids, serialized at
 * MessagePack keys 1 and 2.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class CreateAssignments(IReadOnlyList<Assignment> assignments, IReadOnlyList<Guid> knownAssignmentIds) : IDynamoChangeSet
{
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.CreateAssignments;
    [Key(1)] public IReadOnlyList<Assignment> Assignments => assignments;
    [Key(2)] public IReadOnlyList<Guid> KnownAssignmentIds => knownAssignmentIds;
}
