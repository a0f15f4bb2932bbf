using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// One of the values an enumerated attribute offers.
/// </summary>
[MessagePackObject]
public sealed record Grindstone4EnumerationValue
{
    [Key(0)]
    public required Guid Id { get; init; }

    [Key(1)]
    public required Guid AttributeId { get; init; }

    [Key(2)]
    public required string Name { get; init; }
}
