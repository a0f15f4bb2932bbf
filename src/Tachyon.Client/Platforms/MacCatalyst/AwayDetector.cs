/*
 * Answers whether the macOS user is away from console input, with Idle and ScreenLocked as its
 * only declared reasons. Two CoreGraphics imports back it: seconds since the last input event, and
 * a copy of the current session dictionary.
 */
using System.Runtime.InteropServices;
using UIKit;

using AwayReason = Tachyon.Data.AwayReason;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// Determines whether the active macOS user is away from console input.
/// </summary>
internal sealed partial class AwayDetector(AppKitBridge appKit) : Tachyon.Services.IAwayDetector
{
    /// <summary>
    /// All bits are set so that, passed as the event type, any kind of input counts as the last
    /// event.
    /// </summary>
    private const uint anyInputEventType = ~0U;
    private const int combinedSessionState = 0;
    private static readonly IReadOnlySet<AwayReason> noReasons = new HashSet<AwayReason>().AsReadOnly();
    /// <summary>
    /// A fixed read-only set returned by SupportedReasons; noReasons is its empty counterpart.
    /// </summary>
    private static readonly IReadOnlySet<AwayReason> supportedReasons = new HashSet<AwayReason>([AwayReason.Idle, AwayReason.ScreenLocked]).AsReadOnly();
    private readonly Lock gate = new();
    private bool isStarted;

    /// <summary>
    /// Occurs when the application becomes, or again becomes, separated from input.
    /// </summary>
    public event EventHandler<AwayDetectorSignaledEventArgs>? Signaled;

    /// <summary>
    /// GetIdleness is called on every read, so the answer reflects whether idleness can be measured
    /// at that moment.
    /// </summary>
    public bool CanDetectIdleness => GetIdleness() is not null;

    public IReadOnlySet<AwayReason> SupportedReasons => supportedReasons;

    private static class NativeMethods
    {
        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventSourceSecondsSinceLastEventType")]
        internal static extern double CGEventSourceSecondsSinceLastEventType(int stateId, uint eventType);

        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGSessionCopyCurrentDictionary")]
        internal static extern nint CGSessionCopyCurrentDictionary();
    }
}
