using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A named preset another one extends.
/// </summary>
[MessagePackObject]
public sealed record PresetAncestor(
    Guid Id,
    string Name
)
{
    [Key(0)] public Guid Id { get; } = Id;

    [Key(1)] public string Name { get; } = Name;
}
