using Tachyon.Client.Services;
using StopwatchMode = Tachyon.Services.StopwatchMode;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// A macOS menu bar stopwatch that drives the shared client session state machine directly through a timer.
/// </summary>
internal sealed class MenuBarStopwatch(
    AppKitBridge appKit,
    AppLifecycleManager appLifecycleManager,
    Tachyon.Services.AwayDetection awayDetection,
    ILogger<MenuBarStopwatch> logger,
    StopwatchPresence presence,
    ISettings settings
) : IStopwatch, IDisposable
{
    /// <summary>
    /// The alert currently shown in the menu bar, if any.
    /// </summary>
    private ClientAlert? alert;
    private readonly AppKitBridge appKit = appKit;
    private readonly AppLifecycleManager appLifecycleManager = appLifecycleManager;
    private readonly Tachyon.Services.AwayDetection awayDetection = awayDetection;
    /// <summary>
    /// Postpones work until the app has stayed in the background for a while; it is recreated or
    /// stopped as the window state changes.
    /// </summary>
    private IDispatcherTimer? backgroundDelayTimer;
    private Tachyon.Services.IClientSession? clientSession;
    private Func<StopwatchWorkItemCreation, Task>? createWorkItemAndStartTimingAsync;
    /// <summary>
    /// Guards against a second work-item creation starting while one is still in progress.
    /// </summary>
    private bool isCreatingWorkItem;
    /// <summary>
    /// Set during a stop so that re-entrant menu actions are ignored.
    /// </summary>
    private bool isStopping;
    private readonly ILogger<MenuBarStopwatch> logger = logger;
    private readonly StopwatchPresence presence = presence;
    private readonly ISettings settings = settings;
    /// <summary>
    /// Created on demand and disposed with the stopwatch.
    /// </summary>
    private MenuBarSwitchPicker? switchPicker;

    /// <summary>
    /// An alert was invoked from the menu bar item or presentation.
    /// </summary>
    public event EventHandler<ClientAlert>? AlertInvoked;
}
