using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// What a preset contains: the counts a preview quotes in words. Counts
/// of the clean result (inheritance already folded in), from which a
/// preset's own contribution is the count less the inherited part.
/// </summary>
[MessagePackObject]
public sealed record PresetContents
{
    /// <summary>
    /// MessagePack keys, not declaration order, fix the wire layout; members are listed by name, so
    /// a new count takes the next unused key and existing keys never move.
    /// </summary>
    [Key(8)]
    public int ActionCount { get; init; }

    [Key(9)]
    public int ActionPatternCount { get; init; }

    /// <summary>
    /// Ancestors whose inherited counts are subtracted to give this preset's own contribution.
    /// </summary>
    [Key(7)]
    public IReadOnlyList<PresetAncestor> BasedOn { get; init; }

    [Key(0)]
    public int DashboardTileCount { get; init; }

    [Key(1)]
    public int FormulaPatternCount { get; init; }

    [Key(2)]
    public IReadOnlyList<PresetReference> References { get; init; }

    [Key(3)]
    public int StatusCount { get; init; }

    [Key(4)]
    public int TimingFormulaCount { get; init; }

    [Key(5)]
    public int TraitCount { get; init; }

    [Key(6)]
    public int ViewCount { get; init; }
}
