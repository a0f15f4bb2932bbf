using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Displays a chart generated from an existing view.
/// </summary>
[MessagePackObject]
public sealed record DashboardChartTile(
    Guid Id,
    Guid ViewId,
    ChartDefinition? Chart
) : IDashboardTile
{
    /// <summary>
    /// Fixed discriminator, read first by DashboardTileJsonConverter to choose this type.
    /// </summary>
    [Key(0)] public DashboardTileType Type => DashboardTileType.Chart;

    [Key(1)] public Guid Id { get; } = Id;

    [Key(2)] public Guid ViewId { get; } = ViewId;

    /// <summary>
    /// Null when no chart is defined for the tile.
    /// </summary>
    [Key(3)] public ChartDefinition? Chart { get; } = Chart;
}
