using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A stretch of time a person spent on an item, which becomes a time slice.
/// </summary>
[MessagePackObject]
public sealed record Grindstone4Period
{
    [Key(0)]
    public required Guid Id { get; init; }

    [Key(1)]
    public required Guid ItemId { get; init; }

    [Key(2)]
    public required Guid PersonId { get; init; }

    [Key(3)]
    public required DateTimeOffset Start { get; init; }

    [Key(4)]
    public required DateTimeOffset End { get; init; }

    [Key(5)]
    public string? Notes { get; init; }
}
