/*
 * Contracts for away tracking: the transition seen, what to do with away time, and a detector that
 * is started, stopped and signals.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Tachyon.Data;

namespace Tachyon.Services;

public enum AwayTrackerTransition
{
    None,
    Left,
    Returned
}

public enum AwayOutcome
{
    Keep,
    Discard,
    Assign
}

public interface IAwayDetector
{
    event EventHandler<AwayDetectorSignaledEventArgs> Signaled;

    /// <summary>
    /// Detectors differ: idleness detection and the supported away reasons are reported per
    /// detector.
    /// </summary>
    bool CanDetectIdleness { get; }
    IReadOnlySet<AwayReason> SupportedReasons { get; }

    DateTimeOffset? GetLastInput();
    void Start();
    void Stop();
}

public interface IAwaySettings : INotifyPropertyChanged
{
    bool AwayAsksAfterWorkspaceClosed { get; set; }
    bool AwayAsksWhenNotTiming { get; set; }
    TimeSpan AwayMinimumLength { get; set; }
    TimeSpan AwayIdleThreshold { get; set; }
    IReadOnlySet<AwayReason> AwayReasons { get; set; }
}
