namespace Tachyon.Data;

/// <summary>
/// How a chart draws its data. Table shows no graphic, only the data in the chart's
/// mode, and needs no category.
/// </summary>
public enum ChartKind
{
    Column,
    Bar,
    Line,
    Area,
    Pie,
    Doughnut,
    Radar,
    Calendar,
    Sunburst,
    /// <summary>
    /// Last member, so adding kinds after it keeps earlier values unchanged.
    /// </summary>
    Table,
}
