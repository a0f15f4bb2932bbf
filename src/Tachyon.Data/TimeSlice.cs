using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An Item in a DynamoDbLib.
/// </summary>
[MessagePackObject]
public class TimeSlice : IEntity
{
	public TimeSlice(Guid id, Guid assignmentId, DateTimeOffsetRange range, IReadOnlyDictionary<Guid, ITraitValue> traitValues)
	{
		Id = id;
		AssignmentId = assignmentId;
		Range = range;
		TraitValues = traitValues;
	}

	/// <summary>
	/// The unique identifier.
	/// </summary>
	[Key(0)]
	public Guid Id { get; }

	/// <summary>
	/// The unique identifier of the Assignment to which this TimeSlice belongs.
	/// </summary>
	[Key(1)]
	public Guid AssignmentId { get; }

	/// <summary>
	/// The timeframe in which this TimeSlice applies; or <see langword="null" /> to apply when the Stakeholder is away.
	/// </summary>
	[Key(2)]
	public DateTimeOffsetRange Range { get; }

	/// <summary>
	/// The values of the traits to which this TimeSlice applies.
	/// </summary>
	[Key(3)]
	public IReadOnlyDictionary<Guid, ITraitValue> TraitValues { get; }
}
