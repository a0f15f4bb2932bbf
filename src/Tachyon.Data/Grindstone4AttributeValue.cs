/*
 * Records one attribute's value for one item, keyed by attribute and item Ids, with optional text
 * and an optional enumeration value Id.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public sealed record Grindstone4AttributeValue
{
    [Key(0)]
    public required Guid AttributeId { get; init; }

    [Key(1)]
    public Guid? EnumerationValueId { get; init; }

    [Key(2)]
    public required Guid ItemId { get; init; }

    [Key(3)]
    public string? Text { get; init; }
}
