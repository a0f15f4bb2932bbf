/*
 * Lets the user edit app settings on a copy. OnInitializedAsync reads each value from the injected
 * ISettings into a local field or property, turning TimeSpans into whole seconds or minutes, and
 * the markup binds to those copies. HandleOkOnClickAsync writes each copy back and closes the
 * dialog, so nothing changes before OK. Start at login is the exception: its state belongs to the
 * IStartAtLogin service, not Settings, and is read from and written to that service.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Tachyon.Client.Internals;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Dialogs;

using Backdrops = Tachyon.Client.Services.Backdrops;

public partial class SettingsDialog : ReactiveComponentBase
{
    /// <summary>
    /// Copy of Settings.IsFullScreen, written back only on OK.
    /// </summary>
    bool isFullScreen;
    /// <summary>
    /// Null until OnInitializedAsync has read it from the start-at-login service;
    /// IsStopwatchAvailable tests this to tell whether loading has finished.
    /// </summary>
    StartAtLoginState? startAtLoginState;

    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = default!;

    bool AwayAsksAfterWorkspaceClosed { get; set; }

    bool AwayAsksWhenNotTiming { get; set; }

    int AwayIdleMinutes { get; set; }

    int AwayMinimumSeconds { get; set; }

    HashSet<AwayReason> AwayReasons { get; set; } = [];

    Backdrops Backdrop { get; set; } = Backdrops.None;

    /// <summary>
    /// False during any render that happens while OnInitializedAsync is still awaiting the
    /// start-at-login state, and always false on a phone.
    /// </summary>
    bool IsStopwatchAvailable => startAtLoginState is not null && !ServiceProvider.GetRequiredService<IAppShell>().IsPhone;

    bool IsUsageTrackingEnabled { get; set; }

    bool IsUsageTrackingOffered => Platform.UsesTelemetry;

    /// <summary>
    /// Support requests and crash reports are sent only while this is on.
    /// </summary>
    bool IsEpiforgeCommunicationEnabled { get; set; }

    public const string UsageTrackingDetails = "At most once a day: a random install ID, Grindstone's version, " +
        "your operating system and your language. Never anything from a workspace.";

    public const string UsageTrackingLabel = "Send Stellmark anonymous usage counts";

    [Parameter] public string? SelectedCategory { get; set; }

    bool SelectWorkspaceDialogAcknowledgesMealsAndBedTime { get; set; }

    bool SelectWorkspaceDialogAcknowledgesSpecialDays { get; set; }

    bool SelectWorkspaceDialogAcknowledgesTimeOfDay { get; set; }

    IStartAtLogin StartAtLogin => ServiceProvider.GetRequiredService<IStartAtLogin>();

    bool StartAtLoginMinimized { get; set; }

    bool StartsAtLogin { get; set; }

    int StopwatchBackgroundDelaySeconds { get; set; }

    StopwatchVisibility StopwatchVisibility { get; set; }

    async Task HandleOkOnClickAsync()
    {
        // Reads the state afresh instead of using the field set in OnInitializedAsync, so the
        // comparison uses the current state, including a change made through the system settings
        // page that HandleOpenStartupSettingsOnClickAsync opens.
        var startAtLoginState = await StartAtLogin.GetStateAsync();
        // The service is called only when the checkbox disagrees with the current state;
        // AwaitingApproval counts as starting, so a still-checked box leaves a pending approval
        // alone.
        if (StartsAtLogin != IsStarting(startAtLoginState))
            await StartAtLogin.SetEnabledAsync(StartsAtLogin);
        Settings.IsFullScreen = isFullScreen;
        Settings.IsUsageTrackingEnabled = IsUsageTrackingEnabled;
        Settings.IsEpiforgeCommunicationEnabled = IsEpiforgeCommunicationEnabled;
        Settings.StartAtLoginMinimized = StartAtLoginMinimized;
        Settings.AwayAsksWhenNotTiming = AwayAsksWhenNotTiming;
        Settings.AwayMinimumLength = TimeSpan.FromSeconds(AwayMinimumSeconds);
        // Settings receives the set that was edited in the dialog, not another copy.
        Settings.AwayReasons = AwayReasons;
        Settings.AwayAsksAfterWorkspaceClosed = AwayAsksAfterWorkspaceClosed;
        Settings.AwayIdleThreshold = TimeSpan.FromMinutes(AwayIdleMinutes);
        Settings.Backdrop = Backdrop;
        Settings.SelectWorkspaceDialogAcknowledgesMealsAndBedTime = SelectWorkspaceDialogAcknowledgesMealsAndBedTime;
        Settings.SelectWorkspaceDialogAcknowledgesSpecialDays = SelectWorkspaceDialogAcknowledgesSpecialDays;
        Settings.SelectWorkspaceDialogAcknowledgesTimeOfDay = SelectWorkspaceDialogAcknowledgesTimeOfDay;
        Settings.StopwatchVisibility = StopwatchVisibility;
        Settings.StopwatchBackgroundDelay = TimeSpan.FromSeconds(StopwatchBackgroundDelaySeconds);
        // Closes with no result value, because every change has already been applied above.
        MudDialog.Close();
    }

    async Task HandleOpenStartupSettingsOnClickAsync() => await StartAtLogin.OpenSystemSettingsAsync();

    [Inject] ISettings Settings { get; set; } = default!;

    [Inject] IServiceProvider ServiceProvider { get; set; } = default!;

    [Inject] IDialogService DialogService { get; set; } = default!;

    [Inject] IBlazorFramework BlazorFramework { get; set; } = default!;

    [Inject] AwayDetection AwayDetection { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        isFullScreen = Settings.IsFullScreen;
        startAtLoginState = await StartAtLogin.GetStateAsync();
        // Any of the three starting states shows the box as checked.
        StartsAtLogin = IsStarting(startAtLoginState.Value);
        IsUsageTrackingEnabled = Settings.IsUsageTrackingEnabled;
        IsEpiforgeCommunicationEnabled = Settings.IsEpiforgeCommunicationEnabled;
        StartAtLoginMinimized = Settings.StartAtLoginMinimized;
        AwayAsksWhenNotTiming = Settings.AwayAsksWhenNotTiming;
        // Truncates to whole seconds, so 90.7 s shows and is saved back as 90 s.
        AwayMinimumSeconds = (int)Settings.AwayMinimumLength.TotalSeconds;
        // A copy of the set is edited, so nothing reaches Settings before OK.
        AwayReasons = [.. Settings.AwayReasons];
        AwayAsksAfterWorkspaceClosed = Settings.AwayAsksAfterWorkspaceClosed;
        // Whole minutes: a 2.5-minute threshold loads as 2 and is saved back as 2 minutes on OK.
        AwayIdleMinutes = (int)Settings.AwayIdleThreshold.TotalMinutes;
        Backdrop = Settings.Backdrop;
        SelectWorkspaceDialogAcknowledgesMealsAndBedTime = Settings.SelectWorkspaceDialogAcknowledgesMealsAndBedTime;
        SelectWorkspaceDialogAcknowledgesSpecialDays = Settings.SelectWorkspaceDialogAcknowledgesSpecialDays;
        SelectWorkspaceDialogAcknowledgesTimeOfDay = Settings.SelectWorkspaceDialogAcknowledgesTimeOfDay;
        StopwatchVisibility = Settings.StopwatchVisibility;
        StopwatchBackgroundDelaySeconds = (int)Settings.StopwatchBackgroundDelay.TotalSeconds;
    }

    /// <summary>
    /// Whether the app starts at login in this state (approved or awaiting approval).
    /// </summary>
    static bool IsStarting(StartAtLoginState state) => state is StartAtLoginState.Enabled or StartAtLoginState.AwaitingApproval or StartAtLoginState.EnabledByPolicy;
}
