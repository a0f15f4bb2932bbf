using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Record changes to a work-item's trait values.
/// </summary>
[MessagePackObject]
public class UpdateWorkItemTraitValues : IDynamoChangeSet
{
    /// <param name="workItemId">Work-item ID to be updated.</param>
    /// <param name="traitValueChanges">Trait values to change.</param>
    public UpdateWorkItemTraitValues(
        Guid workItemId,
        IReadOnlyDictionary<Guid, ITraitValueChange> traitValueChanges)
    {
        // Keyed by trait id. The dictionary is not copied, so the caller must not change it after
        // building the command. An empty dictionary changes nothing.
        WorkItemId = workItemId;
        TraitValueChanges = traitValueChanges;
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdateWorkItemTraitValues"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdateWorkItemTraitValues;

    /// <summary>
    /// Work-item to be changed.
    /// </summary>
    [Key(1)]
    public Guid WorkItemId { get; }

    /// <summary>
    /// Input work-item trait values.
    /// </summary>
    [Key(2)]
    public IReadOnlyDictionary<Guid, ITraitValueChange> TraitValueChanges { get; }
}
