using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A <see cref="IDynamoChangeSet" /> for updating the Trait values for a ListValue.
/// </summary>
[MessagePackObject]
public class UpdateListValueTraitValues : IDynamoChangeSet
{
	public UpdateListValueTraitValues(Guid listValueId, IReadOnlyDictionary<Guid, ITraitValueChange> traitValueChanges)
	{
		ListValueId = listValueId;
		TraitValueChanges = traitValueChanges;
	}

	/// <summary>
	/// The type of the ChangeSet.
	/// </summary>
	[Key(0)]
	public DynamoChangeSetType Type => DynamoChangeSetType.UpdateListValueTraitValues;

	/// <summary>
	/// The unique identifier of the ListValue.
	/// </summary>
	[Key(1)]
	public Guid ListValueId { get; }

	/// <summary>
	/// The trait values to update.
	/// </summary>
	[Key(2)]
	public IReadOnlyDictionary<Guid, ITraitValueChange> TraitValueChanges { get; }
}
