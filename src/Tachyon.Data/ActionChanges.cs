using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Changes to the saved actions: deletions first, then updates by id, then creations.
/// </summary>
[MessagePackObject]
public sealed record ActionChanges
{
    [Key(0)] public IReadOnlyList<ActionDefinition> CreatedActions { get; init; } = [];
    [Key(1)] public IReadOnlyList<ActionDefinition> UpdatedActions { get; init; } = [];
    [Key(2)] public IReadOnlyList<Guid> DeletedActionIds { get; init; } = [];
}
