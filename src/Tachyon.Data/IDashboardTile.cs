/*
 * Marks dashboard tiles, status or chart, serialized as a MessagePack union and through a JSON
 * converter.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(DashboardTileJsonConverter))]
[Union(0, typeof(DashboardStatusTile))]
[Union(1, typeof(DashboardChartTile))]
public interface IDashboardTile
{
    Guid Id { get; }
    DashboardTileType Type { get; }
}
