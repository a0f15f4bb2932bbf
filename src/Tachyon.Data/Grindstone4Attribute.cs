/*
 * Record of a Grindstone4 attribute definition: a required Id and Name, an enumerated flag and
 * optional notes.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public sealed record Grindstone4Attribute
{
    [Key(0)]
    public required Guid Id { get; init; }

    [Key(1)]
    public bool IsEnumerated { get; init; }

    [Key(2)]
    public required string Name { get; init; }

    [Key(3)]
    public string? Notes { get; init; }
}
