using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Grouped chart data: one category per distinct category value, one series per
/// distinct series value, and a value cell at each category x series intersection.
/// </summary>
[MessagePackObject]
public sealed class ChartData(
    IReadOnlyList<ChartGroup> categories,
    IReadOnlyList<ChartGroup> series,
    IReadOnlyList<IReadOnlyList<IViewEntryValue>> cells,
    IReadOnlyList<IViewEntryValue> categoryTotals,
    IReadOnlyList<IViewEntryValue> seriesTotals,
    IViewEntryValue grandTotal,
    ChartInvalidity invalidity,
    int excludedCount
)
{
    /// <summary>
    /// Shared instance: zero grand total, no groups, valid and nothing excluded.
    /// Callers share it, so it must not be changed.
    /// </summary>
    private static readonly ChartData empty = new([], [], [], [], [], new ViewEntryDecimalValue(0m), ChartInvalidity.None, 0);

    /// <summary>The chart data for a chart with no groups or cells.</summary>
    public static ChartData Empty => empty;

    /// <summary>Whether the chart can be drawn, and if not, why.</summary>
    [Key(0)] public ChartInvalidity Invalidity => invalidity;

    /// <summary>Distinct category values.</summary>
    [Key(1)] public IReadOnlyList<ChartGroup> Categories => categories;

    /// <summary>Distinct series values.</summary>
    [Key(2)] public IReadOnlyList<ChartGroup> Series => series;

    /// <summary>Value cells, in series (outer) then category (inner) order.</summary>
    [Key(3)] public IReadOnlyList<IReadOnlyList<IViewEntryValue>> Cells => cells;

    /// <summary>
    /// One total per category (the horizontal axis): the sum across every series.
    /// This is the bar length and the pie slice size.
    /// </summary>
    [Key(4)] public IReadOnlyList<IViewEntryValue> CategoryTotals => categoryTotals;

    /// <summary>
    /// One total per series: the sum across every category. For a table this is a
    /// footer row (it is also the value legend colors are derived from).
    /// </summary>
    [Key(5)] public IReadOnlyList<IViewEntryValue> SeriesTotals => seriesTotals;

    /// <summary>The grand total across the visible chart: the sum of <see cref="CategoryTotals"/>.</summary>
    [Key(6)] public IViewEntryValue GrandTotal => grandTotal;

    /// <summary>Rows and assignments omitted from the chart by Series / Category blank handling.</summary>
    [Key(7)] public int ExcludedCount => excludedCount;
}
