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
}
