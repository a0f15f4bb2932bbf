/*
 * Drives AwayTracker through two routes: idle time, measured from the last input against a
 * threshold, and begin and end signals for separate away reasons. Each Observe call returns a
 * transition. The tests check that Left is reported only when absence starts and Returned only
 * when it ends, with IsAway, Left, Returned and Reason recording the span.
 */
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Tests.Dynamo;

public class AwayTrackerTests
{
    static readonly DateTimeOffset lastInput = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);

    [Fact]
    public void AwayAfterTheIdleThresholdAndBackOnInput()
    {
        var tracker = new AwayTracker { IdleThreshold = TimeSpan.FromMinutes(5), Reasons = new HashSet<AwayReason> { AwayReason.Idle } };

        Assert.Equal(AwayTrackerTransition.None, tracker.Observe(lastInput.AddMinutes(4), lastInput));
        // At four minutes the idle time is under the five-minute threshold; at exactly five it
        // counts, so the threshold is inclusive.
        Assert.Equal(AwayTrackerTransition.Left, tracker.Observe(lastInput.AddMinutes(5), lastInput));
        // Left is the last input moment, not the moment the absence was observed.
        Assert.Equal((true, lastInput, AwayReason.Idle), (tracker.IsAway, tracker.Left, tracker.Reason));
        Assert.Equal(AwayTrackerTransition.None, tracker.Observe(lastInput.AddMinutes(20), lastInput));
        // New input at minute 21 ends the idle absence.
        Assert.Equal(AwayTrackerTransition.Returned, tracker.Observe(lastInput.AddMinutes(21), lastInput.AddMinutes(21)));
        Assert.Equal((false, lastInput.AddMinutes(21)), (tracker.IsAway, tracker.Returned));
    }

    [Fact]
    public void SignalledAbsenceLastsUntilItsLastSignalEnds()
    {
        var tracker = new AwayTracker { Reasons = new HashSet<AwayReason> { AwayReason.Idle, AwayReason.Locked, AwayReason.Asleep } };
        AwayDetectorSignaledEventArgs Signal(AwayReason reason, bool isBeginning, int minutes) => new() { At = lastInput.AddMinutes(minutes), IsBeginning = isBeginning, Reason = reason };

        Assert.Equal(AwayTrackerTransition.Left, tracker.Observe(Signal(AwayReason.Locked, true, 1)));
        Assert.Equal(AwayTrackerTransition.None, tracker.Observe(Signal(AwayReason.Asleep, true, 2)));
        // Input while signalled reasons are still open does not end the absence.
        Assert.Equal(AwayTrackerTransition.None, tracker.Observe(lastInput.AddMinutes(3), lastInput.AddMinutes(3)));
        // Asleep ends, but Locked is still open, so the absence goes on.
        Assert.Equal(AwayTrackerTransition.None, tracker.Observe(Signal(AwayReason.Asleep, false, 30)));
        Assert.Equal(AwayTrackerTransition.Returned, tracker.Observe(Signal(AwayReason.Locked, false, 31)));
        // Reason stays that of the signal that began the absence.
        Assert.Equal((lastInput.AddMinutes(1), AwayReason.Locked, lastInput.AddMinutes(31)), (tracker.Left, tracker.Reason, tracker.Returned));
    }
}
