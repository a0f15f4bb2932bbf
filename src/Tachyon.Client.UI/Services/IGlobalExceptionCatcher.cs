/*
 * Disposable source of crash report requests, delivered as an event.
 */
namespace Tachyon.Client.Services;

public interface IGlobalExceptionCatcher : IDisposable
{
    event EventHandler<CrashReportRequestedEventArgs>? CrashReportRequested;
}
