using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A <see cref="IDynamoChangeSet" /> for updating the Trait values for an Assignment.
/// </summary>
[MessagePackObject]
public class UpdateAssignmentTraitValues : IDynamoChangeSet
{
	public UpdateAssignmentTraitValues(Guid assignmentId, IReadOnlyDictionary<Guid, ITraitValueChange> traitValueChanges)
	{
		AssignmentId = assignmentId;
		TraitValueChanges = traitValueChanges;
	}

	/// <summary>
	/// The type of the ChangeSet.
	/// </summary>
	[Key(0)]
	public DynamoChangeSetType Type => DynamoChangeSetType.UpdateAssignmentTraitValues;

	/// <summary>
	/// The unique identifier of the Assignment.
	/// </summary>
	[Key(1)]
	public Guid AssignmentId { get; }

	/// <summary>
	/// The trait values to update.
	/// </summary>
	[Key(2)]
	public IReadOnlyDictionary<Guid, ITraitValueChange> TraitValueChanges { get; }
}
