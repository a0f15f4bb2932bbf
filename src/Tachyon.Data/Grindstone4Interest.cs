using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A person's interest in an item, which becomes an assignment.
/// </summary>
[MessagePackObject]
public sealed record Grindstone4Interest
{
    [Key(0)]
    public required Guid ItemId { get; init; }

    [Key(1)]
    public required Guid PersonId { get; init; }
}
