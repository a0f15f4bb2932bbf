using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Changes to a collection of StatusDefinitions.
/// </summary>
[MessagePackObject]
public class StatusChanges
{
	public StatusChanges(IReadOnlyList<StatusDefinition>? createdStatuses, IReadOnlyList<StatusDefinition>? updatedStatuses, IReadOnlyList<Guid>? deletedStatusIds)
	{
		CreatedStatuses = createdStatuses;
		UpdatedStatuses = updatedStatuses;
		DeletedStatusIds = deletedStatusIds;
	}

	/// <summary>
	/// StatusDefinitions created by this change. 
	/// </summary>
	[Key(0)]
	public IReadOnlyList<StatusDefinition>? CreatedStatuses { get; }

	/// <summary>
	/// Changes to existing StatusDefinitions.
	/// </summary>
	[Key(1)]
	public IReadOnlyList<StatusDefinition>? UpdatedStatuses { get; }

	/// <summary>
	/// Unique identifiers of existing StatusDefinitions to delete.
	/// </summary>
	[Key(2)]
	public IReadOnlyList<Guid>? DeletedStatusIds { get; }
}
