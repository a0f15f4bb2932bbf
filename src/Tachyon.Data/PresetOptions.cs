using MessagePack;

namespace Tachyon.Data;

/// <summary>Settings that apply to a local database's file.</summary>
[MessagePackObject]
public sealed record PresetOptions
{
    /// <summary>The author named in the when header.</summary>
    [Key(3)]
    public PresetAttribution? Author { get; init; }

    /// <summary>The question's answers, in order; empty when there is no
    /// question.</summary>
    [Key(4)]
    public IReadOnlyList<string> Choices { get; init; } = Array.Empty<string>();

    /// <summary>Used as the name element on the Preset element.</summary>
    [Key(1)]
    public string? Description { get; init; }

    /// <summary>Used as the name attribute on the Preset element.</summary>
    [Key(0)]
    public required string Name { get; init; }

    /// <summary>Used as the starterId attribute on the Work elements;
    /// every item whose Id is in this set gets the attribute.</summary>
    [Key(2)]
    public IReadOnlyList<Guid> StarterWorkItemIds { get; init; } = Array.Empty<Guid>();
}
