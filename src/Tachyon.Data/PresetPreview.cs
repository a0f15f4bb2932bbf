namespace Tachyon.Data;

/// <summary>
/// A preset laid open in words, for a host to show before it runs:
/// everything that would be added, spoken in names, organized by what a
/// person recognizes.
/// </summary>
public sealed record PresetPreview
{
    /// <summary>
    /// Answers in order; the preview shows them as given.
    /// </summary>
    public IReadOnlyList<string> Choices { get; init; }

    /// <summary>
    /// Only a count, since tiles have no name to show.
    /// </summary>
    public int DashboardTileCount { get; init; }

    /// <summary>Formula and action patterns, one phrase each.</summary>
    public IReadOnlyList<string> FormulaPatterns { get; init; }

    /// <summary>
    /// Grouped by kind; each kind lists the formula names under it.
    /// </summary>
    public IReadOnlyDictionary<TimingFormulaKind, IReadOnlyList<string>> TimingFormulas { get; init; }

    public IReadOnlyList<string> Statuses { get; init; }

    public IReadOnlyList<PresetPreviewTrait> Traits { get; init; }

    public IReadOnlyList<PresetPreviewView> Views { get; init; }

    /// <summary>The work items the work plan sorts into, one phrase each.</summary>
    public IReadOnlyList<string> WorkItems { get; init; }
}
