namespace Tachyon.Services;

using System;
using Tachyon.Data;

/// <summary>
/// Defines the configurable options for gap detection.
/// </summary>
public class GapDetectorOptions
{

    /// <summary>
    /// Gets the number of days to analyze.
    /// </summary>
    public int? Days { get; init; }

    /// <summary>
    /// Gets the minimum length required for a gap to be considered notable.
    /// </summary>
    public TimeSpan? MinimumLength { get; init; }

    /// <summary>
    /// Gets the person whose time slices should be examined for gaps.
    /// </summary>
    public Guid? PersonId { get; init; }

    /// <summary>
    /// Gets the work schedule to apply.
    /// </summary>
    public WorkSchedule Schedule { get; init; }

}
