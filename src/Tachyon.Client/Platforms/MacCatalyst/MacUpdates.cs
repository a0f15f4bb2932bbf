namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// The Mac Catalyst application updating configuration.
/// </summary>
internal static class MacUpdates
{
    /// <summary>
    /// The interval between background update checks.
    /// </summary>
    public static TimeSpan CheckInterval { get; }

    /// <summary>
    /// The URL to the current release channel's signed feed.
    /// </summary>
    public static Uri FeedUrl { get; }

    /// <summary>
    /// The feed name depends on the release channel and is used to form FeedUrl.
    /// </summary>
    private static string FeedName { get; }
}
