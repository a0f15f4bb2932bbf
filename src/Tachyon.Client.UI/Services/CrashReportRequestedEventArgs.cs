/*
 * Carries the pending crash report that a crash-report request hands to its handlers.
 */
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

public class CrashReportRequestedEventArgs : EventArgs
{
    public required PendingCrashReport Report { get; init; }
}
