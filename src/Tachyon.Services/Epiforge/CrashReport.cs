using System.Text.RegularExpressions;

namespace Tachyon.Services.Epiforge;

/// <summary>
///   Helpers for privacy-conscious crash reports.
/// </summary>
public static class CrashReport
{
    /// <summary>
    ///   Stands in for the local application data directory named in a report.
    /// </summary>
    public const string AppDataPlaceholder = "<app data>";

    /// <summary>
    ///   Stands in for the home directory wherever it appears in a path.
    /// </summary>
    public const string HomePlaceholder = "~";

    /// <summary>
    ///   Stands in for the machine name within a UNC (<c>\\machine\share</c>) path.
    /// </summary>
    public const string MachineNamePlaceholder = "<computer>";

    /// <summary>
    ///   Stands in for the user name within a path that would otherwise reveal the person who hit the crash.
    /// </summary>
    public const string UserNamePlaceholder = "<user>";

    /// <summary>
    ///   Stands in for a workspace file named inside a report.
    /// </summary>
    public const string WorkspacePlaceholder = "<workspace>";

    /// <summary>
    ///   Replaces the local paths, the machine name and the user name in a crash report's text with their placeholders.
    /// </summary>
    /// <remarks>
    ///   The app data directory is replaced before the home directory, which usually holds it.
    /// </remarks>
    public static string? Redact(string? text, CrashRedaction redaction)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        if (!string.IsNullOrEmpty(redaction.AppDataDirectory))
            text = text.Replace(redaction.AppDataDirectory, AppDataPlaceholder, StringComparison.OrdinalIgnoreCase);
        if (!string.IsNullOrEmpty(redaction.HomeDirectory))
            text = text.Replace(redaction.HomeDirectory, HomePlaceholder, StringComparison.OrdinalIgnoreCase);
        if (!string.IsNullOrEmpty(redaction.MachineName))
            text = text.Replace($@"\\{redaction.MachineName}\", $@"\\{MachineNamePlaceholder}\", StringComparison.OrdinalIgnoreCase);
        if (!string.IsNullOrEmpty(redaction.UserName))
            text = Regex.Replace(text, $@"(?<=[/\\]){Regex.Escape(redaction.UserName)}(?=[/\\])", UserNamePlaceholder, RegexOptions.IgnoreCase);
        return text;
    }
}
