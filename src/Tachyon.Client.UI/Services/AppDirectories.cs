using System;
using System.IO;

namespace Tachyon.Client.Services;

public static class AppDirectories
{
    /// <summary>
    /// Built once when the class is first used, so every caller shares this instance.
    /// </summary>
    static DirectoryInfo appData = new(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tachyon"));

    /// <summary>
    /// The folder the app keeps its data in; a head that is given another folder sets it before anything uses it.
    /// </summary>
    public static DirectoryInfo AppData
    {
        get => appData;
        set => appData = value;
    }

    /// <summary>
    /// The folder the workspace files are kept in, under <see cref="AppData"/>; created when missing.
    /// </summary>
    public static DirectoryInfo Workspaces => Directory.CreateDirectory(Path.Join(appData.FullName, "Workspaces"));
}
