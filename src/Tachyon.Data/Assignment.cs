using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Represents a person's association with a workitem (the assignment trait values
/// are for this assignment). Assignments define work at a specific grain.
/// </summary>
[MessagePackObject]
public class Assignment(
    Guid id,
    Guid workItemId,
    Guid personId,
    IReadOnlyDictionary<Guid, ITraitValue> traitValues
) : IEntity
{
    /// <summary>
    /// Key order is the wire layout; renumbering or reusing a key breaks stored and transported
    /// MessagePack data.
    /// </summary>
    [Key(0)] public Guid Id => id;
    [Key(1)] public Guid WorkItemId => workItemId;
    [Key(2)] public Guid PersonId => personId;
    /// <summary>
    /// Trait values are keyed by trait id and hold this assignment's values.
    /// </summary>
    [Key(3)] public IReadOnlyDictionary<Guid, ITraitValue> TraitValues => traitValues;
}
