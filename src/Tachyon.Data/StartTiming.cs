using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A DynamoChangeSet type for starting the timing for a subject.
/// </summary>
[MessagePackObject]
public class StartTiming : IDynamoChangeSet
{
	public StartTiming(Guid personId, BuiltInType subjectType, Guid subjectId, Guid timeSliceId, Guid assignmentId)
	{
		PersonId = personId;
		SubjectType = subjectType;
		SubjectId = subjectId;
		TimeSliceId = timeSliceId;
		AssignmentId = assignmentId;
	}

	/// <summary>
	/// The type of the DynamoChangeSet.
	/// </summary>
	[Key(0)]
	public DynamoChangeSetType Type => DynamoChangeSetType.StartTiming;

	/// <summary>
	/// The unique identifier of the person.
	/// </summary>
	[Key(1)]
	public Guid PersonId { get; }

	/// <summary>
	/// The type of subject being timed.
	/// </summary>
	[Key(2)]
	public BuiltInType SubjectType { get; }

	/// <summary>
	/// The unique identifier of the subject being timed.
	/// </summary>
	[Key(3)]
	public Guid SubjectId { get; }

	/// <summary>
	/// The unique identifier of the TimeSlice.
	/// </summary>
	[Key(4)]
	public Guid TimeSliceId { get; }

	/// <summary>
	/// The unique identifier of the assignment being timed.
	/// </summary>
	[Key(5)]
	public Guid AssignmentId { get; }
}
