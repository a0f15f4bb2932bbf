using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// Reports the exceptions nothing caught (unobserved task faults and the process's unhandled exceptions); the tab's
/// window can't be raised or brought to attention from here.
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
        UnhandledException?.Invoke(this, new AppLifecycleUnhandledExceptionEventArgs { Exception = e.Exception });
    }
}
