using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A work item read from an imported Grindstone 4 database.
/// </summary>
[MessagePackObject]
public sealed record Grindstone4Item
{
    [Key(0)]
    public required Guid Id { get; init; }

    [Key(1)]
    public required string Name { get; init; }

    [Key(2)]
    public string? Notes { get; init; }
}
