using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>
/// One stretch of a person's working hours in a day, measured as time past midnight in that local day —
/// <see cref="Start" /> inclusive, <see cref="End" /> exclusive. Measuring into the local day keeps a window free of
/// any particular timezone, so a <see cref="WorkScheduleWindow" /> collection can translate a person's working time
/// into any date-time range without tying the result to a date-time's own date or offset.
/// </summary>
/// <remarks>
/// <para>A day's windows are non-overlapping and stored in ascending
/// order of their <see cref="Start" />, with a gap between one's <see cref="End" /> and the
/// next's <see cref="Start" /> representing a break (e.g., lunch).</para>
/// </remarks>
[MessagePackObject]
public readonly struct WorkScheduleWindow : IEquatable<WorkScheduleWindow>
{
    /// <param name="start"><see cref="Start" />.</param>
    /// <param name="end"><see cref="End" />.</param>
    [JsonConstructor]
    public WorkScheduleWindow(TimeSpan start, TimeSpan end)
    {
        // Start and end are stored without any check here. Ordering and the one-day bounds are
        // checked only when a WorkSchedule is built.
        Start = start;
        End = end;
    }

    /// <summary>
    /// Time past midnight in the local day at which the window begins (inclusive).
    /// </summary>
    [Key(0)]
    public TimeSpan Start { get; }

    /// <summary>
    /// Time past midnight in the local day at which the window ends (exclusive).
    /// </summary>
    [Key(1)]
    public TimeSpan End { get; }

    /// <inheritdoc />
    public bool Equals(WorkScheduleWindow other) => Start == other.Start && End == other.End;

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is WorkScheduleWindow other && Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() => HashCode.Combine(Start, End);
}
