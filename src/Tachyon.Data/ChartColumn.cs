using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Identifies a column and, for date columns, a date bucket (year/quarter/month/week)
/// to group by. The bucket is null for non-date columns and to request a single total.
/// </summary>
[MessagePackObject]
public sealed record ChartColumn
{
    /// <summary>
    /// The bucket applies only when this column holds dates.
    /// </summary>
    [Key(0)] public Guid ColumnId { get; init; }
    [Key(1)] public ChartDateBucket? Bucket { get; init; }
}
