using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A DynamoChangeSet for updating a person's away status.
/// </summary>
[MessagePackObject]
public class UpdatePersonAway : IDynamoChangeSet
{
	public UpdatePersonAway(Guid personId, PersonAway fromValue, PersonAway toValue)
	{
		PersonId = personId;
		FromValue = fromValue;
		ToValue = toValue;
	}

	/// <summary>
	/// The type to emit to the stream.
	/// </summary>
	[Key(0)]
	public DynamoChangeSetType Type => DynamoChangeSetType.UpdatePersonAway;

	/// <summary>
	/// The person.
	/// </summary>
	[Key(1)]
	public Guid PersonId { get; }

	/// <summary>
	/// The original value of this away status.
	/// </summary>
	[Key(2)]
	public PersonAway FromValue { get; }

	/// <summary>
	/// The new value of this away status.
	/// </summary>
	[Key(3)]
	public PersonAway ToValue { get; }
}
