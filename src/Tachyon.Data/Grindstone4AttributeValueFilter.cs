/*
 * Filter condition on one attribute: a required operation applied against a required list of
 * string values.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public sealed record Grindstone4AttributeValueFilter
{
    [Key(0)]
    public required Guid AttributeId { get; init; }

    [Key(1)]
    public required Grindstone4FilterOperation Operation { get; init; }

    [Key(2)]
    public required IReadOnlyList<string> Values { get; init; }
}
