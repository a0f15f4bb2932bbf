using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Shows the status bar status with the given status set.
/// </summary>
[MessagePackObject]
public sealed record DashboardStatusTile(
    Guid Id,
    Guid StatusId
) : IDashboardTile
{
    /// <summary>
    /// Fixed discriminator that DashboardTileJsonConverter reads to pick this type.
    /// </summary>
    [Key(0)] public DashboardTileType Type => DashboardTileType.Status;

    [Key(1)] public Guid Id { get; } = Id;

    [Key(2)] public Guid StatusId { get; } = StatusId;
}
