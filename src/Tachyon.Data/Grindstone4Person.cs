using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A person read from an imported Grindstone 4 database.
/// </summary>
[MessagePackObject]
public sealed record Grindstone4Person
{
    [Key(0)]
    public required Guid Id { get; init; }

    [Key(1)]
    public required string Name { get; init; }
}
