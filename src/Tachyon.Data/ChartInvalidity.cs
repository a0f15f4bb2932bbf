/*
 * None is the zero value, so a default ChartInvalidity reads as None.
 */
namespace Tachyon.Data;

public enum ChartInvalidity
{
    None,
    CategoryColumnMissing,
    SeriesColumnMissing,
    MeasureColumnMissing,
    MeasureColumnRequired,
    MeasureNotChartable,
    SubcategoryColumnMissing,
}
