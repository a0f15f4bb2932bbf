using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// The author a preset names in its header.
/// </summary>
[MessagePackObject]
public sealed record PresetAttribution
{
    [Key(0)] public required string Name { get; init; }
}
