using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;
using UserNotifications;
using Tachyon.Services;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// Binds the small Objective-C AppKit support bundle with a managed-hosted <c>NSApplication</c>, without
/// starting the conventional <see cref="UIKit.UIApplication"/> side of the Mac Catalyst application.
/// </summary>
internal sealed class AppKitBridge
{
    /// <summary>
    /// Looked up by name in the loaded bundle, so it must match the Objective-C class exactly.
    /// </summary>
    private const string bridgeClassName = "TachyonAppKitBridge";
    private const string bundleName = "TachyonAppKit.bundle";
    /// <summary>
    /// These names are resolved by index below and are also the ones expected on the bridge;
    /// reordering the array changes which selector each field holds.
    /// </summary>
    private static readonly string[] bridgeSelectorNames =
    [
        "setMenuBarAlertWithMessage:systemImage:",
        "setMenuBarExtraExpanded:",
        "setMenuBarExtraVisible:",
        "setMenuBarFormulaChoicesWithData:",
        "setMenuBarLabelWithSelf:attempted:started:elapsed:",
        "setMenuBarReadoutWithLabel:secondaryLabel:metric:value:",
        "setMenuBarSwitchActionsWithData:",
        "setMenuBarSwitchAvailableWithAvailable:",
        "setMenuBarSwitchChoicesWithData:",
        "setMenuBarSwitchErrorWithMessage:systemImage:",
        "setMenuBarSwitchViewChoicesWithData:",
        "setMenuBarSwitchViewWithActionViewName:",
        "setMenuBarTimingWithType:zeroLabel:duration:",
        "setMenuBarWelcomingBackWithShowsWelcomingBack:"
    ];
    /// <summary>
    /// Selector handles are resolved once and reused for every objc_msgSend call.
    /// </summary>
    private static readonly nint allocSelector = Selector.GetHandle("alloc");
    private static readonly nint beginMainWindowInterruptionSelector = Selector.GetHandle("beginMainWindowInterruption");
    private static readonly nint canCheckForUpdatesSelector = Selector.GetHandle("canCheckForUpdates");
    private static readonly nint checkForUpdatesSelector = Selector.GetHandle("checkForUpdates");
    private static readonly nint closeMenuBarSwitchSelector = Selector.GetHandle("closeMenuBarSwitch");
    private static readonly nint endMainWindowInterruptionSelector = Selector.GetHandle("endMainWindowInterruption");
    private static readonly nint initWithHostSelector = Selector.GetHandle("initWithHost:");
    private static readonly nint isMainWindowAwaySelector = Selector.GetHandle("isMainWindowAway");
    private static readonly nint isMainWindowForegroundSelector = Selector.GetHandle("isMainWindowForeground");
    private static readonly nint launchAppleEventSelector = Selector.GetHandle("launchAppleEvent");
    private static readonly nint launchedAtLoginSelector = Selector.GetHandle("launchedAtLogin");
    private static readonly nint miniaturizeMainWindowOnceShownSelector = Selector.GetHandle("miniaturizeMainWindowOnceShown");
    private static readonly nint openStartAtLoginSettingsSelector = Selector.GetHandle("openStartAtLoginSettings");
    private static readonly nint requestAttentionSelector = Selector.GetHandle("requestAttention:");
    /// <summary>
    /// Used to check that the bundle's bridge answers a selector before sending it, so an older or
    /// partial bundle does not raise an unrecognized-selector exception.
    /// </summary>
    private static readonly nint respondsToSelectorSelector = Selector.GetHandle("respondsToSelector:");
    /// <summary>
    /// Indexes 0 to 13 must stay in step with the bridgeSelectorNames order above.
    /// </summary>
    private static readonly nint setMenuBarAlertSelector = Selector.GetHandle(bridgeSelectorNames[0]);
    private static readonly nint setMenuBarExtraExpandedSelector = Selector.GetHandle(bridgeSelectorNames[1]);
    private static readonly nint setMenuBarExtraVisibleSelector = Selector.GetHandle(bridgeSelectorNames[2]);
    private static readonly nint setMenuBarFormulaChoicesSelector = Selector.GetHandle(bridgeSelectorNames[3]);
    private static readonly nint setMenuBarLabelSelector = Selector.GetHandle(bridgeSelectorNames[4]);
    private static readonly nint setMenuBarReadoutSelector = Selector.GetHandle(bridgeSelectorNames[5]);
    private static readonly nint setMenuBarSwitchActionsSelector = Selector.GetHandle(bridgeSelectorNames[6]);
    private static readonly nint setMenuBarSwitchAvailableSelector = Selector.GetHandle(bridgeSelectorNames[7]);
    private static readonly nint setMenuBarSwitchChoicesSelector = Selector.GetHandle(bridgeSelectorNames[8]);
    private static readonly nint setMenuBarSwitchErrorSelector = Selector.GetHandle(bridgeSelectorNames[9]);
    private static readonly nint setMenuBarSwitchViewChoicesSelector = Selector.GetHandle(bridgeSelectorNames[10]);
    private static readonly nint setMenuBarSwitchViewSelector = Selector.GetHandle(bridgeSelectorNames[11]);
    private static readonly nint setMenuBarTimingSelector = Selector.GetHandle(bridgeSelectorNames[12]);
    private static readonly nint setMenuBarWelcomingBackSelector = Selector.GetHandle(bridgeSelectorNames[13]);
    private static readonly nint setStartAtLoginEnabledSelector = Selector.GetHandle("setStartAtLoginEnabled:");
    private static readonly nint showErrorSelector = Selector.GetHandle("showError");
    private static readonly nint showMainWindowSelector = Selector.GetHandle("showMainWindow");
    private static readonly nint startAtLoginStatusSelector = Selector.GetHandle("startAtLoginStatus");
    private static readonly nint startUpdaterSelector = Selector.GetHandle("startUpdater");
    /// <summary>
    /// The native bridge instance created with alloc and initWithHost:; it stays zero when the
    /// bundle could not be loaded.
    /// </summary>
    private nint handle;
    /// <summary>
    /// Kept referenced so the exported host object stays alive for as long as native code may call
    /// back into it.
    /// </summary>
    private readonly AppKitHost host;
    /// <summary>
    /// Native callbacks cannot let managed exceptions escape, so failures are handed to this
    /// delegate.
    /// </summary>
    private readonly Action<Exception> reportException;

    /// <summary>
    /// Occurs when the application becomes, or again becomes, separated from input.
    /// </summary>
    public event EventHandler<AwayDetectorSignaledEventArgs>? AwaySignaled;

    /// <summary>
    /// Occurs when the menu bar alert is clicked or invoked via its assistive action.
    /// </summary>
    public event EventHandler? MenuBarAlertRequested;

    /// <summary>
    /// Occurs when a Formulas submenu item is selected.
    /// </summary>
    public event EventHandler<Guid>? MenuBarFormulaChosen;

    /// <summary>
    /// Occurs when the Formulas submenu or the Ready to Go section needs current content.
    /// </summary>
    public event EventHandler? MenuBarMenuNeedsUpdate;

    /// <summary>
    /// Occurs when the menu bar readout is clicked from within the application.
    /// </summary>
    public event EventHandler? MenuBarOpenRequested;

    /// <summary>
    /// Occurs when the selected menu bar action is chosen.
    /// </summary>
    public event EventHandler? MenuBarStopRequested;

    /// <summary>
    /// Occurs when a switch view action is chosen.
    /// </summary>
    public event EventHandler<MenuBarSwitchAction>? MenuBarSwitchActionRequested;

    /// <summary>
    /// Occurs after the switch picker is dismissed by the operating system.
    /// </summary>
    public event EventHandler? MenuBarSwitchClosed;

    /// <summary>
    /// Occurs after the switch picker is presented by the operating system.
    /// </summary>
    public event EventHandler? MenuBarSwitchOpened;

    /// <summary>
    /// Occurs when the switch search text changes.
    /// </summary>
    public event EventHandler<string>? MenuBarSwitchSearchChanged;

    /// <summary>
    /// Occurs when the switch selection changes; the identifier is absent for the single start choice.
    /// </summary>
    public event EventHandler<Guid?>? MenuBarSwitchSelectionChanged;

    /// <summary>
    /// Occurs when a view choice is submitted.
    /// </summary>
    public event EventHandler<Guid>? MenuBarSwitchViewChosen;

    /// <summary>
    /// Occurs when the switch view submenu needs current content.
    /// </summary>
    public event EventHandler? MenuBarSwitchViewMenuNeedsUpdate;

    /// <summary>
    /// Occurs when an update verification outcome needs to be reported by the application.
    /// </summary>
    public event EventHandler<string>? UpdaterReported;

    /// <summary>
    /// Occurs when the main window's visibility or miniaturization changes.
    /// </summary>
    public event EventHandler? WindowStateChanged;

    /// <summary>
    /// There is an updater that permits checking immediately for a new version.
    /// </summary>
    public bool CanCheckForUpdates { get; }

    /// <summary>
    /// There is a main window that is not visible, or is miniaturized; otherwise <c>false</c>.
    /// </summary>
    public bool IsMainWindowAway { get; }

    /// <summary>
    /// There is a main window that is both visible and not miniaturized; otherwise <c>false</c>.
    /// </summary>
    public bool IsMainWindowForeground { get; }

    /// <summary>
    /// The data of the URL opening Apple event by which the application was launched, if it was thus launched; otherwise an empty string.
    /// </summary>
    public string LaunchAppleEvent { get; }

    /// <summary>
    /// The application was launched with the hidden <c>--welcome-back</c> launch-at-login argument.
    /// </summary>
    public bool LaunchedAtLogin { get; }

    /// <summary>
    /// Gets the current <c>ServiceManagement</c> status constant for Start at Login.
    /// </summary>
    public nint StartAtLoginStatus { get; }

    /// <summary>
    /// The exported Objective-C name must match the one the bundle's bridge expects for its host
    /// argument.
    /// </summary>
    [Register("TachyonAppKitHost")]
    private sealed class AppKitHost : NSObject
    {
        /// <summary>
        /// Back reference through which native callbacks reach the managed bridge's events.
        /// </summary>
        private AppKitBridge bridge;
    }

    /// <summary>
    /// Each overload binds objc_msgSend with a fixed signature, which must match the argument and
    /// return types of the selector it is used with.
    /// </summary>
    private static class NativeMethods
    {
        /// <summary>
        /// Objective-C BOOL is one byte, so the return is marshalled as I1; a four-byte bool would
        /// read garbage in the upper bytes.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool bool_objc_msgSend(nint receiver, nint selector);

        /// <summary>
        /// Used with respondsToSelector:, passing the queried selector handle as the argument.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool bool_objc_msgSend_IntPtr(nint receiver, nint selector, nint argument);

        /// <summary>
        /// Returns an object pointer, such as the result of alloc or an NSString.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern nint IntPtr_objc_msgSend(nint receiver, nint selector);

        /// <summary>
        /// Also returns an object pointer; used where one pointer argument is passed, such as
        /// initWithHost:.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern nint IntPtr_objc_msgSend_IntPtr(nint receiver, nint selector, nint argument);

        /// <summary>
        /// Takes two pointer arguments and returns an object pointer.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern nint IntPtr_objc_msgSend_IntPtr_IntPtr(nint receiver, nint selector, nint first, nint second);

        /// <summary>
        /// The bool argument is marshalled as one byte to match BOOL.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern nint IntPtr_objc_msgSend_bool(nint receiver, nint selector, [MarshalAs(UnmanagedType.I1)] bool argument);

        /// <summary>
        /// Returns a native integer, such as the Start at Login status constant.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern nint nint_objc_msgSend(nint receiver, nint selector);

        /// <summary>
        /// For selectors that take no arguments and return nothing, such as showMainWindow.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern void void_objc_msgSend(nint receiver, nint selector);

        /// <summary>
        /// Sends a single object pointer, such as a serialized data argument.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern void void_objc_msgSend_IntPtr(nint receiver, nint selector, nint argument);

        /// <summary>
        /// Sends a one-byte BOOL argument, as for setMenuBarExtraVisible:.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern void void_objc_msgSend_bool(nint receiver, nint selector, [MarshalAs(UnmanagedType.I1)] bool argument);

        /// <summary>
        /// Sends two pointer arguments, as for the message-and-system-image setters.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
        internal static extern void void_objc_msgSend_IntPtr_IntPtr(nint receiver, nint selector, nint first, nint second);
    }
}
