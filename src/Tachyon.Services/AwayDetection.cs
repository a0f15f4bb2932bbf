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
    /// How often the detector's last input time is read.
    /// </summary>
    static AwayDetection() => pollInterval = TimeSpan.FromSeconds(5);

    public AwayDetection(IAwaySettings settings, ILogger<AwayDetection> logger, TimeProvider timeProvider, IAwayDetector? detector = null)
    {
        this.settings = settings;
        this.logger = logger;
        this.timeProvider = timeProvider;
        this.detector = detector;
        CanDetectIdleness = detector?.CanDetectIdleness ?? false;
        SupportedReasons = detector?.SupportedReasons ?? new HashSet<AwayReason>();
    }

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

    /// <summary>Stops tracking.</summary>
    public void Dispose() => Stop();

    /// <summary>
    /// Starts tracking the person of the session, with the settings' idle threshold and reasons:
    /// polling the detector's last input time and taking its signals, and reporting to the session
    /// when the person leaves and returns.
    /// </summary>
    public void Start(IClientSession session)
    {
        using (gate.EnterScope())
        {
            clientSession = session;
            tracker = new AwayTracker { IdleThreshold = settings.AwayIdleThreshold, Reasons = settings.AwayReasons };
            if (timer is not null)
                return;
            timer = timeProvider.CreateTimer(_ => PollAsync(), null, pollInterval, pollInterval);
        }
        if (detector is not null)
        {
            detector.Signaled += HandleDetectorSignaled;
            detector.Start();
        }
    }

    /// <summary>
    /// Stops tracking; reports already under way still complete.
    /// </summary>
    public void Stop()
    {
        using (gate.EnterScope())
        {
            if (timer is null)
                return;
            timer.Dispose();
            timer = null;
            tracker = null;
            clientSession = null;
        }
        if (detector is not null)
        {
            detector.Signaled -= HandleDetectorSignaled;
            detector.Stop();
        }
    }

    private void HandleDetectorSignaled(object? sender, AwayDetectorSignaledEventArgs e) => Track(tracker => tracker.Observe(e));

    /// <summary>Tells the session the person left or returned; a failure is logged, not passed on.</summary>
    private async Task ReportAsync(IClientSession session, AwayTrackerTransition transition, DateTimeOffset at, AwayReason reason)
    {
        try
        {
            if (transition is AwayTrackerTransition.Left)
                await session.LeaveAsync(at, reason).ConfigureAwait(false);
            else
                await session.ReturnAsync(at).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Reporting that the person {Transition} at {At} failed", transition, at);
        }
    }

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
