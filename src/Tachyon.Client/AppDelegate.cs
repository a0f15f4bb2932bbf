using Foundation;
using UIKit;
using UNUserNotificationCenter = UserNotifications.UNUserNotificationCenter;
using Tachyon.Client.Platforms.MacCatalyst;
using Tachyon.Client.Services;

namespace Tachyon.Client;

/// <summary>
/// The Mac Catalyst application delegate.
/// </summary>
[Register("AppDelegate")]
public class AppDelegate : MauiUIApplicationDelegate
{
    /// <summary>
    /// Kept in a field so the notification center's delegate is not collected.
    /// </summary>
    private AlertNotifier? alertNotifier;
    private AppKitBridge? appKit;
    /// <summary>
    /// A bundle loading failure is kept so it can be reported once logging is ready.
    /// </summary>
    private Exception? appKitLoadException;
    /// <summary>
    /// Created directly instead of resolved, because the delegate needs it before the service
    /// container exists.
    /// </summary>
    private readonly AppLifecycleManager appLifecycleManager = new();
    private ILogger<AppDelegate>? logger;
    /// <summary>
    /// Kept until it can be reported through the updater channel.
    /// </summary>
    private string? updaterStartError;

    /// <summary>
    /// The instances made before the container, which <see cref="MauiProgram.CreateMauiApp"/> registers.
    /// </summary>
    internal AlertNotifier? AlertNotifier => alertNotifier;
    internal AppKitBridge? AppKit => appKit;
    internal AppLifecycleManager AppLifecycleManager => appLifecycleManager;

    /// <inheritdoc/>
    protected override MauiApp CreateMauiApp() =>
        MauiProgram.CreateMauiApp();
}
