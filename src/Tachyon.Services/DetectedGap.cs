namespace Tachyon.Services;

using System;
using System.Collections.Immutable;
using Tachyon.Data;

/// <summary>
/// Represents a gap detected in time slice coverage.
/// </summary>
public sealed record DetectedGap
{

    /// <summary>
    /// Gets the range constituting this gap.
    /// </summary>
    public DateTimeOffsetRange Range { get; init; }

    /// <summary>
    /// Gets the identifier of the time slice immediately preceding this gap, or <see langword="null"/> if the gap begins at the start of the period analyzed.
    /// </summary>
    public Guid? PreviousTimeSliceId { get; init; }

    /// <summary>
    /// Gets the identifier of the time slice immediately following this gap, or <see langword="null"/> if the gap extends to the end of the period analyzed.
    /// </summary>
    public Guid? NextTimeSliceId { get; init; }

}
