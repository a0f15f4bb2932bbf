// The dialog extensions for the dialogs not yet in the build (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Humanizer;
using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Services.Editors;
using Tachyon.Services.Epiforge;
using Tachyon.Services.Formulas;
using static Tachyon.Client.Components.Dialogs.Dialogs;

namespace Tachyon.Client.Components.Dialogs;

public static partial class DialogExtensions
{
    extension(IDialogService dialogService)
    {
        // A null file means the picker was dismissed and nothing is saved. An existing file is
        // overwritten only after an explicit yes. Exceptions from save reach the caller.
        public Task SavePresetForLaterAsync(string presetName, Func<FileInfo, Task> save) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            // Humanize with title casing builds the suggested name, so "Your Data" becomes "Your
            // Data Preset".
            var file = await SavePresetFileDialog.ShowAsync($"{presetName.Humanize(LetterCasing.Title)} Preset");
            if (file is null)
                return;
            if (file.Exists)
            {
                var result = await dialogService.ShowQuestionDialogAsync("Preset File Exists", $"""
                    The selected file already exists. Would you like to overwrite the existing file?

                    {file.FullName}
                    """);
                // Both false and null (question dismissed) abort, so only an explicit yes
                // overwrites.
                if (result != true)
                    return;
            }
            await save(file);
        });

        public Task<ActionPatternDialogResult> ShowActionPatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IActionsEditor editor, IActionPatternApplication application, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<ActionPatternDialogResult> () =>
        {
            var dialog = await dialogService.ShowAsync<ActionPatternDialog>("Replace Actions", DialogParameters<ActionPatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Application, application));
            var dialogResult = await dialog.Result;
            var patternDialogResult = dialogResult?.Data as ActionPatternDialogResult;
            // The export runs after the dialog has closed, from a freshly built editor.
            // Interpolating a null WorkspaceName yields an empty string rather than null.
            if (patternDialogResult?.ExportToExcel == true)
                editor.Build().ExportToExcel($"{clientSession.WorkspaceName}", labels);
            // Dismissal, or data of another type, falls back to Canceled, so callers never receive
            // null.
            return patternDialogResult ?? ActionPatternDialogResult.Canceled;
        });

        public Task ShowActionResultDialogAsync(IClientSession clientSession, string actionName, ActionInvocationResult result, int rowCount, IEntityScope rowScope, string rowScopeText) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            var dialog = await dialogService.ShowAsync<ActionResultDialog>(actionName, new DialogParameters<ActionResultDialog>
            {
                { d => d.ClientSession, clientSession },
                { d => d.Result, result },
                { d => d.RowCount, rowCount },
                { d => d.RowScope, rowScope },
                { d => d.RowScopeText, rowScopeText }
            });
            await dialog.Result;
        });

        // The editing session is opened before the dialog. Any outcome other than an explicit true
        // cancels it, so it is not left open.
        public Task<bool> ShowActionsDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await clientSession.StartEditingActionsAsync();
            // The dialog must receive an editor that has finished initializing.
            await editor.InitializationTask;
            var dialog = await dialogService.ShowAsync<ActionsDialog>("Actions", DialogParameters<ActionsDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.Editor, editor));
            var dialogResult = await dialog.Result;
            // "is not true" also covers null and false data.
            if (dialogResult is null || dialogResult.Canceled || (dialogResult.Data is not true))
            {
                await clientSession.CancelEditingActionsAsync();
                return false;
            }
            return true;
        });

        public Task<bool> ShowMergeTimeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IReadOnlyList<Guid> timeSliceIds) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var merger = await clientSession.StartMergingTimeAsync(timeSliceIds);
            var dialog = await dialogService.ShowAsync<MergeTimeDialog>("Merge Time", DialogParameters<MergeTimeDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.Merger, merger));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowSavePatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IActionPatternDraft draft, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<SavePatternDialog>(draft.IsLoaded ? "Save Action Pattern" : "Save Action Pattern For Later", DialogParameters<SavePatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Draft, draft).Add(d => d.Labels, labels));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, IMergeEditor merger) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await merger.StartEditingDetailsAsync();
            return (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });
    }
}
