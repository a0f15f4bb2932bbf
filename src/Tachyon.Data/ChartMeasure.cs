namespace Tachyon.Data;

/// <summary>
/// What the chart measures for each category. <see cref="Count"/> counts the rows,
/// the others reduce a column of every row in the category.
/// </summary>
public enum ChartMeasure
{
    /// <summary>
    /// Zero, so counting rows is the default measure.
    /// </summary>
    Count,
    Sum,
    Average,
    Median,
    Minimum,
    Maximum,
}
