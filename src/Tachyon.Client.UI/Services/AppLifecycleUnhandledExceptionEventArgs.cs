/*
 * Carries the exception that an app lifecycle unhandled-exception event reports.
 */
using MudBlazor;
using Tachyon.Services;

namespace Tachyon.Client.Services;

public class AppLifecycleUnhandledExceptionEventArgs : EventArgs
{
    public required Exception Exception { get; init; }
}
