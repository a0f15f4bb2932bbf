/*
 * Change set naming a person, a time slice, an assignment and a subject along with the subject's
 * built-in type.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class ChangeTiming(Guid personId, Guid timeSliceId, Guid subjectId, Guid assignmentId, BuiltInType subjectType) : IDynamoChangeSet
{
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.ChangeTiming;
    [Key(1)] public Guid PersonId => personId;
    [Key(2)] public Guid TimeSliceId => timeSliceId;
    /// <summary>
    /// Keys follow property order, not constructor order: subjectType is the last constructor
    /// argument but serializes at key 3.
    /// </summary>
    [Key(3)] public BuiltInType SubjectType => subjectType;
    [Key(4)] public Guid SubjectId => subjectId;
    [Key(5)] public Guid AssignmentId => assignmentId;
}
