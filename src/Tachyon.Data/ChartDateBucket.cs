namespace Tachyon.Data;

/// <summary>
/// The calendar unit a date is grouped by when it is the chart's category, so that
/// the dates between the first and the last are each listed.
/// </summary>
public enum ChartDateBucket
{
    /// <summary>
    /// None is zero and leaves dates ungrouped.
    /// </summary>
    None,
    Day,
    Week,
    Month,
    Quarter,
    Year,
}
