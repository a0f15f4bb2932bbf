using System;
using System.IO;

namespace Tachyon.Client.Services;

public static class AppDirectories
{
    /// <summary>
    /// Built once when the class is first used, so every caller shares this instance.
    /// </summary>
    static DirectoryInfo appData = new DirectoryBuilder()
        .with(Environment.SpecialFolder.LocalApplicationData)
        .notRoaming()
        .appData();

    public static DirectoryInfo AppData => appData;
}
