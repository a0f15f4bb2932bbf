using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using Tachyon.Data;

namespace Tachyon.Services;

/// <summary>
/// Tracks a person's away presence and reports the transitions to the Server, one after another.
/// </summary>
public sealed partial class AwayDetection : PropertyChangeNotifier, IDisposable
{
    private static readonly TimeSpan pollInterval;

    private IClientSession? clientSession;
    private DateTimeOffset? deferredReturn;
    private readonly IAwayDetector? detector;
    private readonly Lock gate = new();
    private bool isWelcomingBack;
    private readonly ILogger<AwayDetection> logger;
    private Task reporting = Task.CompletedTask;
    private readonly IAwaySettings settings;
    private readonly TimeProvider timeProvider;
    private ITimer? timer;
    private AwayTracker? tracker;

    /// <summary>
    /// Whether this client can detect idleness.
    /// </summary>
    public bool CanDetectIdleness { get; }

    /// <summary>
    /// Whether an away outcome is being taken in.
    /// </summary>
    public bool IsWelcomingBack
    {
        get => isWelcomingBack;
        private set => SetBackedProperty(ref isWelcomingBack, value);
    }

    /// <summary>
    /// The away reasons this process can report on.
    /// </summary>
    public IReadOnlySet<AwayReason> SupportedReasons { get; }

    /// <summary>Feeds the detector's last input time through the tracker.</summary>
    public Task PollAsync() { var lastInput = detector?.GetLastInput(); var now = timeProvider.GetUtcNow(); return Track(tracker => tracker.Observe(now, lastInput)); }

    /// <summary>Feeds one reading through the tracker, reporting whatever transition it yields.</summary>
    private Task Track(Func<AwayTracker, AwayTrackerTransition> step)
    {
        // Holding the lock across the step and the chaining keeps reports in transition order.
        using var hold = gate.EnterScope();
        // Without a tracker or session the reading is dropped; callers still await any pending
        // reports.
        if (tracker is null || clientSession is not { } session)
            return reporting;
        // Only Left or Returned with a recorded time are reported; any other step yields no
        // report.
        if (step(tracker) is var transition
            && (transition == AwayTrackerTransition.Left ? tracker.Left : transition == AwayTrackerTransition.Returned ? tracker.Returned : null) is { } at)
        {
            var reason = tracker.Reason;
            logger.LogDebug("The person {Transition} at {At} ({Reason})", transition, at, reason);
            // With no options this continuation runs even after a faulted report, so one failure
            // never stalls later ones; Unwrap waits for each ReportAsync to finish.
            reporting = reporting.ContinueWith(_ => ReportAsync(session, transition, at, reason), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
        }
        return reporting;
    }
}
