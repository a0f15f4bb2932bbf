/*
 * Persists user settings through IAppPreferences. Each setting is stored under a key equal to its
 * property name and falls back to SettingDefaults when absent. Enums are stored as their name
 * text, and the away-reason set as comma-joined names. The usage ping record is stored as JSON,
 * and each workspace's last-used time as round-trip text under its own key. Nothing is cached, so
 * each get reads the store again and each set writes at once.
 */
using System.Text.Json;
using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

class Settings(IAppPreferences appPreferences) : PropertyChangeNotifier, ISettings
{
    public bool AwayAsksAfterWorkspaceClosed
    {
        // The key comes from nameof, so renaming this or any other property changes its key, and
        // the value stored earlier reads as the default again.
        get => appPreferences.Get(nameof(AwayAsksAfterWorkspaceClosed), SettingDefaults.AwayAsksAfterWorkspaceClosed);
        set => appPreferences.Set(nameof(AwayAsksAfterWorkspaceClosed), value);
    }

    public bool AwayAsksWhenNotTiming
    {
        get => appPreferences.Get(nameof(AwayAsksWhenNotTiming), SettingDefaults.AwayAsksWhenNotTiming);
        set => appPreferences.Set(nameof(AwayAsksWhenNotTiming), value);
    }

    public TimeSpan AwayIdleThreshold
    {
        // TimeSpan values go to the preference store as they are, and the store decides how they
        // are kept.
        get => appPreferences.Get(nameof(AwayIdleThreshold), SettingDefaults.AwayIdleThreshold);
        set => appPreferences.Set(nameof(AwayIdleThreshold), value);
    }

    public TimeSpan AwayMinimumLength
    {
        get => appPreferences.Get(nameof(AwayMinimumLength), SettingDefaults.AwayMinimumLength);
        set => appPreferences.Set(nameof(AwayMinimumLength), value);
    }

    /// <summary>
    /// Enum.GetValues lists members in order of value, so the defaults are the first six members by
    /// value other than None, or fewer if the enum has fewer.
    /// </summary>
    static readonly IReadOnlySet<AwayReason> defaultAwayReasons = new HashSet<AwayReason>([.. Enum.GetValues<AwayReason>().Where(reason => reason is not AwayReason.None).Take(6)]);

    public IReadOnlySet<AwayReason> AwayReasons
    {
        get
        {
            var serialized = appPreferences.Get(nameof(AwayReasons), "");
            // An empty set is saved as empty text, so it reads back as these defaults rather than
            // as an empty set.
            if (string.IsNullOrEmpty(serialized))
                return defaultAwayReasons;
            // Stored text such as "A,B" becomes a new set {A, B}. A name that no longer parses
            // makes Enum.Parse throw rather than fall back to the defaults.
            return new HashSet<AwayReason>(serialized.Split(',').Select(Enum.Parse<AwayReason>));
        }
        // Each reason is written by its member name, which is what Enum.Parse reads back.
        set => appPreferences.Set(nameof(AwayReasons), string.Join(',', value));
    }

    public Backdrops Backdrop
    {
        // Stored as member-name text through the Get and Set helpers below, unlike the plain
        // preference types.
        get => Get(nameof(Backdrop), SettingDefaults.Backdrop);
        set => Set(nameof(Backdrop), value);
    }

    public bool IsEpiforgeCommunicationEnabled
    {
        get => appPreferences.Get(nameof(IsEpiforgeCommunicationEnabled), SettingDefaults.IsEpiforgeCommunicationEnabled);
        set => appPreferences.Set(nameof(IsEpiforgeCommunicationEnabled), value);
    }

    public bool IsFullScreen
    {
        get => appPreferences.Get(nameof(IsFullScreen), SettingDefaults.IsFullScreen);
        set => appPreferences.Set(nameof(IsFullScreen), value);
    }

    public bool IsFirstRunComplete
    {
        get => appPreferences.Get(nameof(IsFirstRunComplete), SettingDefaults.IsFirstRunComplete);
        set => appPreferences.Set(nameof(IsFirstRunComplete), value);
    }

    public bool IsUsageTrackingEnabled
    {
        get => appPreferences.Get(nameof(IsUsageTrackingEnabled), SettingDefaults.IsUsageTrackingEnabled);
        set => appPreferences.Set(nameof(IsUsageTrackingEnabled), value);
    }

    public string? LastWorkspaceName
    {
        get => appPreferences.Get(nameof(LastWorkspaceName), SettingDefaults.LastWorkspaceName);
        set => appPreferences.Set(nameof(LastWorkspaceName), value);
    }

    public bool SelectWorkspaceDialogAcknowledgesMealsAndBedTime
    {
        get => appPreferences.Get(nameof(SelectWorkspaceDialogAcknowledgesMealsAndBedTime), SettingDefaults.SelectWorkspaceDialogAcknowledgesMealsAndBedTime);
        set => appPreferences.Set(nameof(SelectWorkspaceDialogAcknowledgesMealsAndBedTime), value);
    }

    public bool SelectWorkspaceDialogAcknowledgesSpecialDays
    {
        get => appPreferences.Get(nameof(SelectWorkspaceDialogAcknowledgesSpecialDays), SettingDefaults.SelectWorkspaceDialogAcknowledgesSpecialDays);
        set => appPreferences.Set(nameof(SelectWorkspaceDialogAcknowledgesSpecialDays), value);
    }

    public bool SelectWorkspaceDialogAcknowledgesTimeOfDay
    {
        get => appPreferences.Get(nameof(SelectWorkspaceDialogAcknowledgesTimeOfDay), SettingDefaults.SelectWorkspaceDialogAcknowledgesTimeOfDay);
        set => appPreferences.Set(nameof(SelectWorkspaceDialogAcknowledgesTimeOfDay), value);
    }

    public bool StartAtLoginMinimized
    {
        get => appPreferences.Get(nameof(StartAtLoginMinimized), SettingDefaults.StartAtLoginMinimized);
        set => appPreferences.Set(nameof(StartAtLoginMinimized), value);
    }

    public TimeSpan StopwatchBackgroundDelay
    {
        get => appPreferences.Get(nameof(StopwatchBackgroundDelay), SettingDefaults.StopwatchBackgroundDelay);
        set => appPreferences.Set(nameof(StopwatchBackgroundDelay), value);
    }

    public StopwatchVisibility StopwatchVisibility
    {
        // Uses the same member-name storage as Backdrop.
        get => Get(nameof(StopwatchVisibility), SettingDefaults.StopwatchVisibility);
        set => Set(nameof(StopwatchVisibility), value);
    }

    public string SupportRequestEmail
    {
        get => appPreferences.Get(nameof(SupportRequestEmail), SettingDefaults.SupportRequestEmail);
        set => appPreferences.Set(nameof(SupportRequestEmail), value);
    }

    public string SupportRequestName
    {
        get => appPreferences.Get(nameof(SupportRequestName), SettingDefaults.SupportRequestName);
        set => appPreferences.Set(nameof(SupportRequestName), value);
    }

    public string? SupportRequestsRetiredVersion
    {
        get => appPreferences.Get(nameof(SupportRequestsRetiredVersion), SettingDefaults.SupportRequestsRetiredVersion);
        set => appPreferences.Set(nameof(SupportRequestsRetiredVersion), value);
    }

    public string? UsageInstallId
    {
        get => appPreferences.Get(nameof(UsageInstallId), SettingDefaults.UsageInstallId);
        set => appPreferences.Set(nameof(UsageInstallId), value);
    }

    public UsagePingRecord UsagePingRecord
    {
        // When no record is stored, the default passed in is the serialized Empty record, which
        // deserializes to Empty. A stored JSON null also yields Empty.
        get => JsonSerializer.Deserialize<UsagePingRecord>(appPreferences.Get(nameof(UsagePingRecord), JsonSerializer.Serialize(UsagePingRecord.Empty))) ?? UsagePingRecord.Empty;
        set => appPreferences.Set(nameof(UsagePingRecord), value.Serialize());
    }

    /// <summary>
    /// Clears every stored setting, so each reads its default again.
    /// </summary>
    public void Forget() => appPreferences.Clear();

    /// <summary>
    /// Kept as round-trip text under a key named after the workspace; an empty value means never used.
    /// </summary>
    public DateTimeOffset? GetWorkspaceLastUsed(string workspaceName) =>
        DateTimeOffset.TryParse(appPreferences.Get(WorkspaceLastUsedKey(workspaceName), ""), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var lastUsed) ? lastUsed : null;

    /// <summary>
    /// Null is stored as empty text, which the getter fails to parse, so it reads back as null.
    /// Other values use the "O" round-trip format, so the offset and ticks come back unchanged.
    /// </summary>
    public void SetWorkspaceLastUsed(string workspaceName, DateTimeOffset? lastUsed) =>
        appPreferences.Set(WorkspaceLastUsedKey(workspaceName), lastUsed?.ToString("O") ?? "");

    /// <summary>
    /// The workspace "Home" uses the key WorkspaceLastUsed:Home, giving one entry per workspace
    /// name.
    /// </summary>
    static string WorkspaceLastUsedKey(string workspaceName) => $"WorkspaceLastUsed:{workspaceName}";

    /// <summary>
    /// Text that is neither a member name, matched with case, nor a number falls back to the given
    /// default. Numeric text parses even when it is not a defined member.
    /// </summary>
    TEnum Get<TEnum>(string key, TEnum defaultValue) where TEnum : struct, Enum => Enum.TryParse<TEnum>(appPreferences.Get(key, defaultValue.ToString()), out var value) ? value : defaultValue;

    /// <summary>
    /// Writes the member's name, which Get parses back.
    /// </summary>
    void Set<TEnum>(string key, TEnum value) where TEnum : struct, Enum => appPreferences.Set(key, value.ToString());
}
