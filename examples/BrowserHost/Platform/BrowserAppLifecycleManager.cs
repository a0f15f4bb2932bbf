using Microsoft.JSInterop;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// Reports the exceptions nothing caught (unobserved task faults and the process's unhandled exceptions); the tab's
/// window can't be raised or brought to attention from here. A fault made only of <see cref="JSDisconnectedException"/>s is
/// interop left to a tab that went away (its circuit was disposed), not a fault of the program, so it is not reported.
/// </summary>
sealed class BrowserAppLifecycleManager : IAppLifecycleManager, IDisposable
{
    public BrowserAppLifecycleManager()
    {
        TaskScheduler.UnobservedTaskException += HandleUnobservedTaskException;
        AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
    }

    public event EventHandler<AppLifecycleUnhandledExceptionEventArgs>? UnhandledException;

    public void Dispose()
    {
        TaskScheduler.UnobservedTaskException -= HandleUnobservedTaskException;
        AppDomain.CurrentDomain.UnhandledException -= HandleUnhandledException;
    }

    public void RequestAttention()
    {
    }

    public void ShowWindow()
    {
    }

    void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception exception)
            UnhandledException?.Invoke(this, new AppLifecycleUnhandledExceptionEventArgs { Exception = exception });
    }

    void HandleUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        e.SetObserved();
        if (e.Exception.Flatten().InnerExceptions is { Count: > 0 } inner && inner.All(exception => exception is JSDisconnectedException))
            return;
        UnhandledException?.Invoke(this, new AppLifecycleUnhandledExceptionEventArgs { Exception = e.Exception });
    }
}
