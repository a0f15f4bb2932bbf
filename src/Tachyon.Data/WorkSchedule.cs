using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Windows a person would work across the seven-day week, measured into their local day.
/// </summary>
/// <remarks>
/// <para>Each <see cref="DayOfWeek" /> holds an ordered list of <see cref="WorkScheduleWindow" />s — a weekday carries one window for a working day, several for
/// a day broken by a lunch break, and empty for a day off. Measuring into the local day keeps the schedule independent
/// of any particular timezone. A day's windows are non-overlapping and stored in ascending order of their
/// <see cref="WorkScheduleWindow.Start" />.</para>
/// </remarks>
[MessagePackObject]
public sealed class WorkSchedule : IEquatable<WorkSchedule>
{
    #region Construction

    /// <summary>
    /// Creates a <see cref="WorkSchedule" />, validating the required entries once.
    /// </summary>
    /// <param name="windows">The per-<see cref="DayOfWeek" /> work windows, each day's ascending and non-overlapping.</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown if <paramref name="windows" /> or any day's collection in it is <see
    /// langword="null" />.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Thrown if a day's windows overlap one another, are unordered, or hold a
    /// <see cref="WorkScheduleWindow.Start" />, <see cref="WorkScheduleWindow.End" />, or <see cref="TimeSpan" />
    /// outside one day.
    /// </exception>
    public WorkSchedule(IReadOnlyDictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>> windows)
        => this.windows = Validation.ThrowIfInvalidWorkSchedule(windows);

    #endregion

    #region Properties

    /// <summary>
    /// Work schedule a fresh workspace begins with — eight-to-five, working days Monday through Friday.
    /// </summary>
    public static WorkSchedule Default => defaultSchedule;

    /// <summary>
    /// Each day of the week's ordered, non-overlapping work windows. A day with no working time maps to an empty list,
    /// and total working time is the sum of each day's window lengths.
    /// </summary>
    [Key(0)]
    public IReadOnlyDictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>> Windows => windows;

    #endregion

    #region Methods

    /// <inheritdoc />
    public bool Equals(WorkSchedule? other) => other != null && (ReferenceEquals(this, other) ||
        (windows.Count == other.windows.Count && windows.All(pair =>
            other.windows.TryGetValue(pair.Key, out var otherWindows) && pair.Value.SequenceEqual(otherWindows))));

    /// <inheritdoc />
    public override bool Equals(object? obj) => Equals(obj as WorkSchedule);

    /// <inheritdoc />
    public override int GetHashCode() => windows.Aggregate(
        0, (hashCode, cur) => hashCode ^ HashCode.Combine(
            cur.Key,
            cur.Value.Aggregate(0, (subHashCode, window) => HashCode.Combine(subHashCode, window))));

    #endregion

    #region Fields

    /// <summary>
    /// The constructor sets this field from the value returned by validation.
    /// </summary>
    private readonly IReadOnlyDictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>> windows;

    /// <summary>
    /// Saturday and Sunday map to empty lists, as days off. Each weekday is 8:00 to
    /// 17:00, which is 9 hours, or 45 hours a week.
    /// </summary>
    private static readonly WorkSchedule defaultSchedule = new(
        new Dictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>>
        {
            [DayOfWeek.Monday] = [new(TimeSpan.FromHours(8), TimeSpan.FromHours(17))],
            [DayOfWeek.Tuesday] = [new(TimeSpan.FromHours(8), TimeSpan.FromHours(17))],
            [DayOfWeek.Wednesday] = [new(TimeSpan.FromHours(8), TimeSpan.FromHours(17))],
            [DayOfWeek.Thursday] = [new(TimeSpan.FromHours(8), TimeSpan.FromHours(17))],
            [DayOfWeek.Friday] = [new(TimeSpan.FromHours(8), TimeSpan.FromHours(17))],
            [DayOfWeek.Saturday] = [],
            [DayOfWeek.Sunday] = [],
        });

    #endregion
}
