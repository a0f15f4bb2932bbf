/*
 * Holds the values a setting falls back to while nothing has been stored for it; the durations are
 * static readonly fields, not constants, because C# cannot declare a TimeSpan as const.
 */
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

/// <summary>
/// What each setting reads before it is ever set.
/// </summary>
static class SettingDefaults
{
    public const bool AwayAsksAfterWorkspaceClosed = true;
    public const bool AwayAsksWhenNotTiming = false;
    /// <summary>
    /// An idle threshold and a minimum away length, both five minutes.
    /// </summary>
    public static readonly TimeSpan AwayIdleThreshold = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan AwayMinimumLength = TimeSpan.FromMinutes(5);
    public const Backdrops Backdrop = Backdrops.GrindstoneSparking;
    /// <summary>
    /// Epiforge communication and usage tracking both start off, and stay off until they are turned
    /// on.
    /// </summary>
    public const bool IsEpiforgeCommunicationEnabled = false;
    public const bool IsFirstRunComplete = false;
    public const bool IsFullScreen = false;
    public const bool IsUsageTrackingEnabled = false;
    public const string? LastWorkspaceName = null;
    public const bool SelectWorkspaceDialogAcknowledgesMealsAndBedTime = true;
    public const bool SelectWorkspaceDialogAcknowledgesSpecialDays = true;
    public const bool SelectWorkspaceDialogAcknowledgesTimeOfDay = true;
    public const bool StartAtLoginMinimized = false;
    /// <summary>
    /// A delay of ten seconds.
    /// </summary>
    public static readonly TimeSpan StopwatchBackgroundDelay = TimeSpan.FromSeconds(10);
    public const StopwatchVisibility StopwatchVisibility = Services.StopwatchVisibility.InBackground;
    public const string SupportRequestEmail = "";
    public const string SupportRequestName = "";
    public const string? SupportRequestsRetiredVersion = null;
    public const string? UsageInstallId = null;
}
