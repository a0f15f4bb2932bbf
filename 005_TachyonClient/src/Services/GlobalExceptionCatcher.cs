using Microsoft.Extensions.Logging;
using MudBlazor;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

class GlobalExceptionCatcher(AppDescription app, IAppLifecycleManager appLifecycleManager, ILogger<IGlobalExceptionCatcher> logger, ISuperSnacks superSnacks, SupportRequestOutbox supportRequestOutbox) : IGlobalExceptionCatcher
{
    public event EventHandler<CrashReportRequestedEventArgs>? CrashReportRequested;

    /// <summary>
    /// Built anew on every read, so each access recomputes the path from the local app data folder
    /// and the storage folder name.
    /// </summary>
    static FileInfo PendingCrashReportFile => new(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDescription.Instance.StorageSpecialFolderName, "PendingCrashReport.json"));
}
