// The parts of Home's menu that reach the settings, support, presets and saving a copy, and the crash reports the
// exception catcher asks for.
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Components.Pages {
    public partial class Home {

        [Inject]
        IGlobalExceptionCatcher GlobalExceptionCatcher { get; set; } = default!;

        [Inject]
        IAppFileSaver FileSaver { get; set; } = default!;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            GlobalExceptionCatcher.CrashReportRequested += HandleCrashReportRequested;
        }

        /// <summary>
        /// Offers the crash report to the person, who sends it (redacted by the outbox) or not.
        /// </summary>
        void HandleCrashReportRequested(object? sender, CrashReportRequestedEventArgs e) =>
            InvokeAsync(() => DialogService.ShowSupportRequestDialogAsync(BlazorFramework, SupportRequestKind.Crash, e.Report)).Forget();

        async Task HandleCreatePresetOnClickAsync()
        {
            if (clientSession is { } session && await DialogService.ShowCreatePresetDialogAsync(BlazorFramework, session))
                SuperSnacks.Success("The preset was created.");
        }

        Task HandleSettingsOnClickAsync() => DialogService.ShowSettingsDialogAsync();

        Task HandleSupportRequestOnClickAsync(SupportRequestKind kind) => DialogService.ShowSupportRequestDialogAsync(BlazorFramework, kind);

        /// <summary>
        /// Saves a copy of the open workspace under a name the person gives, through the platform's file saver; the
        /// copy is a workspace file of its own.
        /// </summary>
        async Task HandleSaveCopyOnClickAsync()
        {
            if (clientSession is not { } session || await DialogService.ShowNewFolioDialogAsync(NewFolioPurpose.SavingCopy, $"{workspaceName} Copy") is not { } name)
                return;
            using var copy = new MemoryStream();
            await DialogService.ShowBusyDialogAsync("Saving a Copy", $"Saving a copy of **{workspaceName}**...", async () => await session.SaveCopyAsFolioAsync(copy));
            copy.Position = 0;
            var result = await FileSaver.SaveAsync($"{name}.tachyon", copy);
            if (result.Exception is { } exception)
                await DialogService.ShowErrorDialogAsync("Unable to Save a Copy", exception.Message);
            else if (result.IsSuccessful && !result.IsCancelled)
                SuperSnacks.Success($"A copy was saved as “{name}”.");
        }

    }

}
