/*
 * Names two tile kinds; Status is zero, so a default tile type is Status.
 */
namespace Tachyon.Data;

public enum DashboardTileType
{
    Status,
    Chart,
}
