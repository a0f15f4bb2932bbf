using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Why a person is away and since when; a Reason of <see cref="AwayReason.None" /> means they are
/// not away.
/// </summary>
[MessagePackObject]
public sealed record PersonAway
{
    [Key(0)] public AwayReason Reason { get; init; }
    [Key(1)] public DateTimeOffset Left { get; init; }
}
