using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A saved view listing records of one Type, narrowed by its attribute value filters.
/// </summary>
[MessagePackObject]
public sealed record Grindstone4View
{
    [Key(0)]
    public required Guid Id { get; init; }

    [Key(1)]
    public required string Name { get; init; }

    [Key(2)]
    public required Grindstone4ViewType Type { get; init; }

    [Key(3)]
    public required IReadOnlyList<Grindstone4AttributeValueFilter> Filters { get; init; }
}
