using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A DynamoChangeSet type for ending the timing for a subject.
/// </summary>
[MessagePackObject]
public class StopTiming : IDynamoChangeSet
{
	public StopTiming(Guid personId)
	{
		PersonId = personId;
	}

	/// <summary>
	/// The type of the DynamoChangeSet.
	/// </summary>
	[Key(0)]
	public DynamoChangeSetType Type => DynamoChangeSetType.StopTiming;

	/// <summary>
	/// The unique identifier of the person.
	/// </summary>
	[Key(1)]
	public Guid PersonId { get; }
}
