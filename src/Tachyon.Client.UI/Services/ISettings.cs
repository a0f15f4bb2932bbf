/*
 * User settings that add to the away and Epiforge settings. They cover the backdrop, full screen,
 * last workspace, dialog acknowledgements, starting at login, stopwatch behavior and
 * support-request contact details, plus a last-used time for each workspace.
 */
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

public interface ISettings : IAwaySettings, IEpiforgeSettings
{
    /// <summary>
    /// A Backdrops flag combination, so several backdrops can be selected at once.
    /// </summary>
    Backdrops Backdrop { get; set; }

    /// <summary>
    /// Whether the app's window fills the screen.
    /// </summary>
    bool IsFullScreen { get; set; }

    string? LastWorkspaceName { get; set; }

    bool SelectWorkspaceDialogAcknowledgesMealsAndBedTime { get; set; }

    bool SelectWorkspaceDialogAcknowledgesSpecialDays { get; set; }

    bool SelectWorkspaceDialogAcknowledgesTimeOfDay { get; set; }

    bool StartAtLoginMinimized { get; set; }

    TimeSpan StopwatchBackgroundDelay { get; set; }

    StopwatchVisibility StopwatchVisibility { get; set; }

    string SupportRequestEmail { get; set; }

    string SupportRequestName { get; set; }

    void Forget();

    DateTimeOffset? GetWorkspaceLastUsed(string workspaceName);

    /// <summary>
    /// Accepts a null time, the same type GetWorkspaceLastUsed returns.
    /// </summary>
    void SetWorkspaceLastUsed(string workspaceName, DateTimeOffset? lastUsed);
}
