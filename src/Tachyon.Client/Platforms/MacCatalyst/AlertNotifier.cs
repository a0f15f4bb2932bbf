using UNAuthorizationStatus = UserNotifications.UNAuthorizationStatus;
using UNNotificationPresentationOptions = UserNotifications.UNNotificationPresentationOptions;
using UNNotificationResponse = UserNotifications.UNNotificationResponse;
using UNNotificationSettings = UserNotifications.UNNotificationSettings;
using UNUserNotificationCenter = UserNotifications.UNUserNotificationCenter;
using UNUserNotificationCenterDelegate = UserNotifications.UNUserNotificationCenterDelegate;
using ClientAlert = Tachyon.Client.Services.ClientAlert;
using IAlertNotifier = Tachyon.Client.Services.IAlertNotifier;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// The Mac Catalyst implementation of <see cref="IAlertNotifier"/>.
/// </summary>
internal sealed class AlertNotifier(AppLifecycleManager appLifecycleManager) : UNUserNotificationCenterDelegate, IAlertNotifier
{
    /// <summary>
    /// Keys of the notification's user-info dictionary; posting and reading back must use the same
    /// strings.
    /// </summary>
    private const string messageKey = "message";
    private const string sourceKey = "source";
    private const string statusKey = "status";
    private const string titleKey = "title";
    private const string viewKey = "view";
    private readonly AppLifecycleManager appLifecycleManager = appLifecycleManager;
    /// <summary>
    /// Cached so each alert need not query the notification center for permission.
    /// </summary>
    private UNAuthorizationStatus authorizationStatus;
    /// <summary>
    /// An int rather than a bool so that Interlocked operations can ensure authorization is
    /// requested at most once.
    /// </summary>
    private int hasAskedForAuthorization;

    /// <summary>
    /// Logs through the handler-owned DI scope if one is available; otherwise, logs through the original Singleton logger.
    /// </summary>
    internal ILogger<AlertNotifier>? Logger { get; set; }

    /// <summary>
    /// Occurs when an alert notification is invoked.
    /// </summary>
    public event EventHandler<ClientAlert>? Invoked;
}
