using System.ComponentModel;

namespace Tachyon.Services.Epiforge;

/// <summary>
///   Stable help addresses that keep working across documentation rewrites.
/// </summary>
public static class HelpAddresses
{
    /// <summary>
    ///   The actions page.
    /// </summary>
    public const string Actions = "actions";

    /// <summary>
    ///   The AI agent page.
    /// </summary>
    public const string AiAgent = "ai-agent";

    /// <summary>
    ///   The returning-from-away dialog.
    /// </summary>
    public const string AwayWelcomeBack = "away#welcome-back";

    /// <summary>
    ///   The chart pages.
    /// </summary>
    public const string Charts = "charts";

    /// <summary>
    ///   The comparison for Grindstone 4 users.
    /// </summary>
    public const string ComingFromGrindstone4 = "coming-from-grindstone-4";

    /// <summary>
    ///   The dashboard page.
    /// </summary>
    public const string Dashboard = "dashboard";

    /// <summary>
    ///   The timeframe merge dialog.
    /// </summary>
    public const string EditingTimeMerge = "editing-time#merge";

    /// <summary>
    ///   The timeframe editor.
    /// </summary>
    public const string EditingTimeTimeframeEditor = "editing-time#timeframe-editor";

    /// <summary>
    ///   The Excel export page.
    /// </summary>
    public const string ExportingExcel = "exporting#excel";

    /// <summary>
    ///   The find-gaps dialog.
    /// </summary>
    public const string FindGaps = "find-gaps";

    /// <summary>
    ///   The formula function reference.
    /// </summary>
    public const string FormulaFunctions = "formula-functions";

    /// <summary>
    ///   The formula builder section.
    /// </summary>
    public const string FormulasBuilder = "formulas#builder";

    /// <summary>
    ///   The first-run guide.
    /// </summary>
    public const string GettingStarted = "getting-started";

    /// <summary>
    ///   The first-workspace section.
    /// </summary>
    public const string GettingStartedFirstWorkspace = "getting-started#first-workspace";

    /// <summary>
    ///   The first-run setup.
    /// </summary>
    public const string GettingStartedSetup = "getting-started#setup";

    /// <summary>
    ///   The keyboard shortcut reference.
    /// </summary>
    public const string KeyboardShortcuts = "keyboard-shortcuts";

    /// <summary>
    ///   Creating a preset.
    /// </summary>
    public const string PresetsCreate = "presets#create";

    /// <summary>
    ///   The privacy statement.
    /// </summary>
    public const string Privacy = "privacy";

    /// <summary>
    ///   The crash reporting section of the privacy statement.
    /// </summary>
    public const string PrivacyCrashReports = "privacy#crash-reports";

    /// <summary>
    ///   The usage tracking section of the privacy statement.
    /// </summary>
    public const string PrivacyUsageTracking = "privacy#usage-tracking";

    /// <summary>
    ///   The away detection settings.
    /// </summary>
    public const string SettingsAway = "settings#away";

    /// <summary>
    ///   The general settings.
    /// </summary>
    public const string SettingsGeneral = "settings#general";

    /// <summary>
    ///   The startup settings.
    /// </summary>
    public const string SettingsStartup = "settings#startup";

    /// <summary>
    ///   The stopwatch settings.
    /// </summary>
    public const string SettingsStopwatch = "settings#stopwatch";

    /// <summary>
    ///   The statuses page.
    /// </summary>
    public const string Statuses = "statuses";

    /// <summary>
    ///   The timing formula reference.
    /// </summary>
    public const string TimingFormulas = "timing-formulas";

    /// <summary>
    ///   The traits page.
    /// </summary>
    public const string Traits = "traits";

    /// <summary>
    ///   The troubleshooting guide.
    /// </summary>
    public const string Troubleshooting = "troubleshooting";

    /// <summary>
    ///   The error messages section of the troubleshooting guide.
    /// </summary>
    public const string TroubleshootingErrorMessages = "troubleshooting#error-messages";

    /// <summary>
    ///   The saving section of the troubleshooting guide.
    /// </summary>
    public const string TroubleshootingStoppedSaving = "troubleshooting#stopped-saving";

    /// <summary>
    ///   The unexpected errors section of the troubleshooting guide.
    /// </summary>
    public const string TroubleshootingUnexpected = "troubleshooting#unexpected";

    /// <summary>
    ///   The view editor section.
    /// </summary>
    public const string ViewsEdit = "views#edit";

    /// <summary>
    ///   Importing a Grindstone 4 workspace.
    /// </summary>
    public const string WorkspacesImport = "workspaces#import";

    /// <summary>
    ///   The workspaces list.
    /// </summary>
    public const string WorkspacesList = "workspaces#list";

    /// <summary>
    ///   Creating an empty workspace.
    /// </summary>
    public const string WorkspacesNewFolio = "workspaces#new-folio";

    /// <summary>
    ///   Saving a copy of the open workspace.
    /// </summary>
    public const string WorkspacesSaveCopy = "workspaces#save-copy";
}

/// <summary>
///   A client for the Epiforge API.
/// </summary>
public interface IEpiforgeApi
{
    /// <summary>
    ///   Sends a support request (bug report, feature request, inquiry, or crash report).
    /// </summary>
    Task<EpiforgeApiResult> PostSupportRequestAsync(SupportRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    ///   Sends one usage ping.
    /// </summary>
    Task<EpiforgeApiResult> PostUsagePingAsync(UsagePing ping, CancellationToken cancellationToken = default);
}

/// <summary>
///   The settings this install keeps for its Epiforge behavior: whether it has shown its first-run statement, whether
///   usage tracking is on, and the state the usage ping needs.
/// </summary>
public interface IEpiforgeSettings : INotifyPropertyChanged
{
    /// <summary>
    ///   Gets or sets whether this install may send support requests and crash reports to Epiforge.
    /// </summary>
    bool IsEpiforgeCommunicationEnabled { get; set; }

    /// <summary>
    ///   Gets or sets whether this install has shown its first-run statement.
    /// </summary>
    bool IsFirstRunComplete { get; set; }

    /// <summary>
    ///   Gets or sets whether the usage ping is enabled.
    /// </summary>
    bool IsUsageTrackingEnabled { get; set; }

    /// <summary>
    ///   Gets or sets the version that retired support requests for this client, if any.
    /// </summary>
    string? SupportRequestsRetiredVersion { get; set; }

    /// <summary>
    ///   Gets or sets the identifier this install sends with every usage ping.
    /// </summary>
    string? UsageInstallId { get; set; }

    /// <summary>
    ///   Gets or sets the pending usage ping record.
    /// </summary>
    UsagePingRecord UsagePingRecord { get; set; }
}
