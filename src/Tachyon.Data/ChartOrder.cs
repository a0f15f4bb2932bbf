namespace Tachyon.Data;

/// <summary>
/// How a bar chart's categories are ordered: as they are grouped, or with the
/// largest measure first. A chart with a date category that is not bucketed is
/// always in time order rather than either of these.
/// </summary>
public enum ChartOrder
{
    /// <summary>
    /// Zero, so grouping order is the default.
    /// </summary>
    Natural,
    Largest,
}
