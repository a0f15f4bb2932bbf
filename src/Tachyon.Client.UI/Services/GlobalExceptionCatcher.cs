/*
 * Turns each unhandled exception reported by the app lifecycle manager into a logged, persisted
 * crash report. The handler is attached in the constructor and detached in Dispose. Each exception
 * is demystified and logged as critical. It is then written as JSON to one pending-report file in
 * app data, shown to the person as an error snack, and finally passed to CrashReportRequested
 * listeners.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

class GlobalExceptionCatcher : IGlobalExceptionCatcher
{
    readonly AppDescription app;
    readonly IAppLifecycleManager appLifecycleManager;
    readonly ILogger<IGlobalExceptionCatcher> logger;
    readonly ISuperSnacks superSnacks;

    public GlobalExceptionCatcher(AppDescription app, IAppLifecycleManager appLifecycleManager, ILogger<IGlobalExceptionCatcher> logger, ISuperSnacks superSnacks, SupportRequestOutbox supportRequestOutbox)
    {
        this.app = app;
        this.appLifecycleManager = appLifecycleManager;
        this.logger = logger;
        this.superSnacks = superSnacks;
        appLifecycleManager.UnhandledException += HandleUnhandledException;
    }

    public event EventHandler<CrashReportRequestedEventArgs>? CrashReportRequested;

    public void Dispose() => appLifecycleManager.UnhandledException -= HandleUnhandledException;

    /// <summary>
    /// Logs the exception, keeps it on disk as the pending crash report (so it survives the app ending), tells the
    /// person, and asks for the report to be sent.
    /// </summary>
    void HandleUnhandledException(object? sender, AppLifecycleUnhandledExceptionEventArgs e)
    {
        var exception = e.Exception.Demystify();
        logger.LogCritical(exception, "An unhandled exception was caught");
        // An exception that was never thrown has no stack trace, and its trace is hashed as empty
        // text.
        var trace = exception.StackTrace ?? "";
        // The signature is the first 32 uppercase hex digits of SHA-256 over the type name, a
        // newline and the stack trace, so throws from the same place share one signature whatever
        // their message.
        var report = new PendingCrashReport
        {
            App = app,
            At = DateTimeOffset.Now,
            CrashSignature = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes($"{exception.GetType().FullName}\n{trace}")))[..32],
            Diagnostics = exception.ToString()
        };
        // A failed write is only logged, so the snack and the event still follow.
        try
        {
            PendingCrashReportFile.Directory?.Create();
            // WriteAllText overwrites the file, so only the latest crash stays pending.
            File.WriteAllText(PendingCrashReportFile.FullName, System.Text.Json.JsonSerializer.Serialize(report));
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "The pending crash report could not be written");
        }
        // The message is HTML-encoded because a MarkupString renders raw markup, so a message
        // containing "<b>" shows as text.
        superSnacks.OfferRefreshments(new MarkupString($"Something went wrong: {System.Net.WebUtility.HtmlEncode(exception.Message)}"), Severity.Error);
        CrashReportRequested?.Invoke(this, new CrashReportRequestedEventArgs { Report = report });
    }

    static FileInfo PendingCrashReportFile => new(Path.Join(AppDirectories.AppData.FullName, "PendingCrashReport.json"));
}
