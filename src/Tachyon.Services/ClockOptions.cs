namespace Tachyon.Services;

using System;

/// <summary>
/// Defines the configurable options for a clock.
/// </summary>
public class ClockOptions
{

    /// <summary>
    /// Gets the local offset to use.
    /// </summary>
    public TimeSpan? LocalOffset { get; init; }

    /// <summary>
    /// Gets the zone used to compute the current time.
    /// </summary>
    public TimeZoneInfo? TimeZone { get; init; }

}
