using Tachyon.Client.Services;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// A Mac Catalyst application lifecycle manager implementation that hosts an AppKit application and observes unobserved exceptions.
/// </summary>
internal class AppLifecycleManager : IMauiAppLifecycleManager
{
    /// <summary>
    /// Gets or sets the native AppKit application bridge, which is created only after UIKit has acknowledged the launch callback.
    /// </summary>
    internal AppKitBridge? AppKit { get; set; }

    /// <summary>
    /// Occurs when an unobserved exception is raised.
    /// </summary>
    public event EventHandler<AppLifecycleUnhandledExceptionEventArgs>? UnhandledException;

    /// <summary>
    /// There is a main window and it is both visible and not miniaturized; otherwise <c>false</c>.
    /// </summary>
    internal bool IsWindowInForeground => AppKit?.IsMainWindowForeground == true;
}
