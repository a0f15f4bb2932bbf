using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// One defect in a preset, in the shape every reader reports: a location
/// in the file in its own vocabulary (a pointer, a line and a key), what
/// is wrong, and, where the reader can say, what would be valid.
/// </summary>
[MessagePackObject]
public sealed record PresetFault
{
    /// <summary>A pointer into the file plus, where present, the id of
    /// the entity at fault.</summary>
    [Key(0)]
    public string Location { get; init; }

    /// <summary>
    /// Problem text for a person to read, not a code to match on.
    /// </summary>
    [Key(1)]
    public string Problem { get; init; }

    /// <summary>What a reader could not resolve, what would have done;
    /// empty when none was offered.</summary>
    [Key(2)]
    public IReadOnlyList<string> ValidInstead { get; init; }
}
