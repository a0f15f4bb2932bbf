using System.IO;
#if MACCATALYST
using CoreFoundation;
#endif
using IAppFileSaver = Tachyon.Client.Services.IAppFileSaver;
using IAppPreferences = Tachyon.Client.Services.IAppPreferences;
using IAppShell = Tachyon.Client.Services.IAppShell;

namespace Tachyon.Client;

/// <summary>
/// The .NET Multi-platform App UI program class.
/// </summary>
public static class MauiProgram
{
    /// <summary>
    /// The app's application data (Library) directory.
    /// </summary>
    public static DirectoryInfo AppDataDirectory { get; }

    /// <summary>
    /// The app's cache (temporary/Caches) directory.
    /// </summary>
    public static DirectoryInfo CacheDirectory { get; }

    /// <summary>
    /// The app's release channel.
    /// </summary>
    public static string Channel { get; }
}
