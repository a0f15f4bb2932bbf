namespace Tachyon.Services;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Tachyon.Data;

/// <summary>
/// Tracks a single person’s presence over a set of activity reasons, deriving when they went <see cref="IsAway"/> and returned.
/// </summary>
public sealed class AwayTracker
{

    /// <summary>
    /// Whether away is currently being continued.
    /// </summary>
    bool isContinuing;

    /// <summary>
    /// The last activity reported during continuation.
    /// </summary>
    DateTimeOffset? continuedLastInput;

    /// <summary>
    /// The last activity reported for each reason.
    /// </summary>
    readonly Dictionary<AwayReason, DateTimeOffset> signals = [];

    /// <summary>
    /// When the person last became present.
    /// </summary>
    DateTimeOffset? presence;

    /// <summary>
    /// The quantum of <c>GetLastInputInfo</c>’s <c>dwTime</c>: 1 ms on Windows 8 and later, 10 ms previously.
    /// </summary>
    static readonly TimeSpan inputResolution = TimeSpan.FromMilliseconds(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && Environment.OSVersion.Version >= new Version(6, 2) ? 1 : 10);

    /// <summary>
    /// Gets or sets how long without activity the person may go before being judged away.
    /// </summary>
    public TimeSpan IdleThreshold { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Whether the person is judged away.
    /// </summary>
    public bool IsAway { get; private set; }

    /// <summary>
    /// When the person went away, when determined.
    /// </summary>
    public DateTimeOffset? Left { get; private set; }

    /// <summary>
    /// The reasons in effect while away.
    /// </summary>
    public AwayReason Reason { get; private set; }

    /// <summary>
    /// Gets or sets the reasons to track.
    /// </summary>
    public IReadOnlySet<AwayReason> Reasons { get; set; } = ImmutableHashSet<AwayReason>.Empty;

    /// <summary>
    /// When the person returned, when determined.
    /// </summary>
    public DateTimeOffset? Returned { get; private set; }
}
