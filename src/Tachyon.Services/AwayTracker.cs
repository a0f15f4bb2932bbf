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

    /// <summary>
    /// Takes in a reading of the last input: with <see cref="AwayReason.Idle"/> tracked, the person
    /// is away once there has been no input for <see cref="IdleThreshold"/> (having left at the last
    /// input, or at their return if that came later), and is back with the first input after that.
    /// </summary>
    public AwayTrackerTransition Observe(DateTimeOffset now, DateTimeOffset? lastInput)
    {
        if (!Reasons.Contains(AwayReason.Idle) || lastInput is not { } input)
            return AwayTrackerTransition.None;
        if (IsAway)
            // Input within the resolution of the reading is the input the person left at.
            return Reason is AwayReason.Idle && input - Left > inputResolution ? Return(input) : AwayTrackerTransition.None;
        var lastPresent = presence > input ? presence.Value : input;
        return now - lastPresent >= IdleThreshold ? Leave(lastPresent, AwayReason.Idle) : AwayTrackerTransition.None;
    }

    /// <summary>
    /// Takes in a detector's signal for a tracked reason: the person is away from the first signal
    /// that begins, and back when the last signal in force ends.
    /// </summary>
    public AwayTrackerTransition Observe(AwayDetectorSignaledEventArgs signal)
    {
        if (!Reasons.Contains(signal.Reason))
            return AwayTrackerTransition.None;
        if (signal.IsBeginning)
        {
            signals[signal.Reason] = signal.At;
            return IsAway ? AwayTrackerTransition.None : Leave(signal.At, signal.Reason);
        }
        signals.Remove(signal.Reason);
        return IsAway && Reason is not AwayReason.Idle && signals.Count == 0 ? Return(signal.At) : AwayTrackerTransition.None;
    }

    AwayTrackerTransition Leave(DateTimeOffset at, AwayReason reason)
    {
        IsAway = true;
        Left = at;
        Reason = reason;
        Returned = null;
        return AwayTrackerTransition.Left;
    }

    AwayTrackerTransition Return(DateTimeOffset at)
    {
        IsAway = false;
        Returned = at;
        presence = at;
        return AwayTrackerTransition.Returned;
    }
}
