namespace Tachyon.Data;

internal static class Validation
{
    /// <summary>
    /// Returns the windows unchanged once every day's list is present, lies within one day and runs
    /// in ascending order without overlap; a window may end where the next one starts.
    /// </summary>
    public static IReadOnlyDictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>> ThrowIfInvalidWorkSchedule(
        IReadOnlyDictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>> windows)
    {
        ArgumentNullException.ThrowIfNull(windows);
        foreach (var (day, dayWindows) in windows)
        {
            if (dayWindows is null)
                throw new ArgumentNullException(nameof(windows), $"{day} has no list of windows.");
            var previousEnd = TimeSpan.Zero;
            foreach (var window in dayWindows)
            {
                if (window.Start < previousEnd || window.End < window.Start || window.End > TimeSpan.FromDays(1))
                    throw new ArgumentException($"{day}'s windows must lie within the day, in ascending order and without overlap.", nameof(windows));
                previousEnd = window.End;
            }
        }
        return windows;
    }
}
