namespace Tachyon.Client.Internals;

/// <summary>
/// What the platform the app runs on does.
/// </summary>
static class Platform
{
    /// <summary>
    /// Whether the keyboard is an Apple one (macOS, Mac Catalyst, iOS).
    /// </summary>
    public static bool IsApplePlatform => OperatingSystem.IsMacOS() || OperatingSystem.IsMacCatalyst() || OperatingSystem.IsIOS();

    /// <summary>
    /// Whether the app offers anonymous usage counts (the usage tracker's pings); every build here does.
    /// </summary>
    public static bool UsesTelemetry => true;
}
