/*
 * Raises unhandled-exception events and can show the window or request attention.
 */
namespace Tachyon.Client.Services;

public interface IAppLifecycleManager
{
    event EventHandler<AppLifecycleUnhandledExceptionEventArgs>? UnhandledException;

    void RequestAttention();

    void ShowWindow();
}
