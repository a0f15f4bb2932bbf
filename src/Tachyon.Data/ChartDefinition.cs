using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// How a chart groups and measures data. The chart's segments come from the
/// subject query's filter and security; this definition controls the grouping and
/// the measure.
/// </summary>
[MessagePackObject]
public sealed record ChartDefinition
{
    /// <summary>
    /// Defaults to empty so a definition that omits subcategories never yields null.
    /// </summary>
    private readonly IReadOnlyList<ChartColumn> subcategoryColumns = [];

    /// <summary>The category the chart displays. Its own column is the first grouping dimension; date columns are bucketed by CategoryBucket.</summary>
    [Key(1)] public Guid CategoryColumnId { get; init; }

    /// <summary>The bucket a date category column is grouped by; null to show a single total.</summary>
    [Key(2)] public ChartDateBucket? CategoryBucket { get; init; }

    /// <summary>Additional columns that split each displayed category into subgroups, in order; empty for none.</summary>
    [Key(12)]
    public IReadOnlyList<ChartColumn> SubcategoryColumns
    {
        // Explicit backing field keeps the empty default when deserialization skips key 12.
        get => subcategoryColumns;
        init => subcategoryColumns = value;
    }

    /// <summary>The column that splits each category into a series; null for none (one series). The series is the final grouping dimension.</summary>
    [Key(3)] public Guid? SeriesColumnId { get; init; }

    /// <summary>The bucket a date series column is grouped by; null for non-date columns or a single total.</summary>
    [Key(4)] public ChartDateBucket? SeriesBucket { get; init; }

    /// <summary>How the chart is shown: a bar chart, a line chart, a pie, or a table.</summary>
    [Key(0)] public ChartKind Kind { get; init; } = ChartKind.Bar;

    /// <summary>What is measured: how many rows, or the sum, average, median, minimum or maximum of the measure column.</summary>
    [Key(5)] public ChartMeasure Measure { get; init; } = ChartMeasure.Count;

    /// <summary>The column measured (numeric); required unless Measure is Count.</summary>
    [Key(6)] public Guid? MeasureColumnId { get; init; }

    /// <summary>How the grouped categories are ordered, such as by total or alphabetically.</summary>
    [Key(7)] public ChartOrder Order { get; init; } = ChartOrder.Largest;

    /// <summary>The most series shown as distinct legend groups; the rest fold into one Other group. Null shows them all.</summary>
    [Key(9)] public int? SeriesLimit { get; init; }

    /// <summary>The most categories shown; the rest fold into one Other bucket. Null shows them all.</summary>
    [Key(8)] public int? CategoryLimit { get; init; }

    /// <summary>Whether the series layer over one another into a single stack (partwhole) per category rather than sitting side by side (comparison). Meaningful only for bar and line charts that have a series column. Pies and tables keep their own layout.</summary>
    [Key(10)] public bool IsStacked { get; init; }

    /// <summary>How the chart's lines are smoothed.</summary>
    [Key(11)] public ChartSmoothing Smoothing { get; init; } = ChartSmoothing.None;
}
