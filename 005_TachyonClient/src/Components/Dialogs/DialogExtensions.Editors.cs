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

        public Task<IReadOnlyList<Guid>> ShowAddViewColumnDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid viewId) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            var editor = await clientSession.StartEditingViewAsync(viewId);
            editor.AddColumn();
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor, isAddingColumn: true) is { } editedViewId ? [editedViewId] : [];
        });

        // The method group StartApplyingColumnPattern is passed as the factory the dialog calls
        // for the chosen pattern.
        public Task<ColumnPatternDialogResult> ShowColumnPatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IViewEditor editor, IFormulaPatternApplication application, FormulaLabels labels) =>
            dialogService.ShowColumnPatternDialogAsync(blazorFramework, clientSession, editor.ColumnPatterns, editor.StartApplyingColumnPattern, noun: "Column", application, labels);

        public Task<ColumnPatternDialogResult> ShowColumnPatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IReadOnlyList<FormulaPattern> patterns, Func<FormulaPattern, IFormulaPatternApplication> startApplying, string noun, IFormulaPatternApplication application, FormulaLabels labels, string? icon = null) => StaticDispatcher.DispatchAsync(async Task<ColumnPatternDialogResult> () =>
        {
            // With noun "Column" the caption is "Column Pattern" and the dialog's Noun is "a
            // Column".
            var dialog = await dialogService.ShowAsync<ColumnPatternDialog>($"{noun} Pattern", DialogParameters<ColumnPatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Patterns, patterns).Add(d => d.StartApplying, startApplying).Add(d => d.Noun, $"a {noun}").Add(d => d.Icon, icon).Add(d => d.Application, application));
            return (await dialog.Result)?.Data as ColumnPatternDialogResult ?? ColumnPatternDialogResult.Canceled;
        });

        public Task<Guid?> ShowCreateViewDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IEntityScope scope) => StaticDispatcher.DispatchAsync(async Task<Guid?> () =>
        {
            var editor = await clientSession.StartCreatingViewAsync(scope);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor);
        });

        // The same StartCreatingViewAsync name takes a view id here, unlike the scope-based call
        // used to create a fresh view.
        public Task<Guid?> ShowDuplicateViewDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid viewId) => StaticDispatcher.DispatchAsync(async Task<Guid?> () =>
        {
            var editor = await clientSession.StartCreatingViewAsync(viewId);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor);
        });

        public Task<bool> ShowExportToExcelDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, string workspaceName) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<ExportToExcelDialog>("Export...", DialogParameters<ExportToExcelDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.WorkspaceName, workspaceName));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowFormulaBuilderDialogAsync(IBlazorFramework blazorFramework, IFormulaBuilder builder, IFormulaText text, string caption, string description, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<FormulaBuilderDialog>(caption, DialogParameters<FormulaBuilderDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Builder, builder).Add(d => d.Description, description).Add(d => d.Labels, labels).Add(d => d.Text, text));
            return (await dialog.Result)?.Data is true;
        });

        public Task<object?> ShowFormulaChoiceDialogAsync(IBlazorFramework blazorFramework, IFormulaBuilderSlot slot, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<object?> () =>
        {
            var dialog = await dialogService.ShowAsync<FormulaChoiceDialog>("Choose Element", DialogParameters<FormulaChoiceDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Labels, labels).Add(d => d.Slot, slot));
            // Raw dialog data, null on dismissal. Callers must type-test it.
            return (await dialog.Result)?.Data;
        });

        public Task<bool> ShowMergeTimeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IReadOnlyList<Guid> timeSliceIds) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var merger = await clientSession.StartMergingTimeAsync(timeSliceIds);
            var dialog = await dialogService.ShowAsync<MergeTimeDialog>("Merge Time", DialogParameters<MergeTimeDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.Merger, merger));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<Guid?> ShowModifyViewDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid viewId, Action<IViewEditor>? prepare = null) => StaticDispatcher.DispatchAsync(async Task<Guid?> () =>
        {
            var editor = await clientSession.StartEditingViewAsync(viewId);
            // prepare runs before the dialog opens, so its changes are visible from the start.
            prepare?.Invoke(editor);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor);
        });

        public Task<bool> ShowSavePatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IActionPatternDraft draft, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<SavePatternDialog>(draft.IsLoaded ? "Save Action Pattern" : "Save Action Pattern For Later", DialogParameters<SavePatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Draft, draft).Add(d => d.Labels, labels));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowSavePatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IFormulaPatternDraft draft, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<SavePatternDialog>(draft.IsLoaded ? "Save Formula Pattern" : "Save Formula Pattern For Later", DialogParameters<SavePatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Draft, draft).Add(d => d.Labels, labels));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowStatusesDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await clientSession.StartEditingStatusesAsync();
            await editor.InitializationTask;
            var dialog = await dialogService.ShowAsync<StatusesDialog>("Status Editor", DialogParameters<StatusesDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.Editor, editor));
            var dialogResult = await dialog.Result;
            // Same rule as the actions editor: anything but an explicit true cancels the statuses
            // editing session.
            if (dialogResult is null || dialogResult.Canceled || (dialogResult.Data is not true))
                await clientSession.CancelEditingStatusesAsync();
            // The return repeats the test above in positive form and must stay in step with it.
            return dialogResult is not null && !dialogResult.Canceled && dialogResult.Data is true;
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, IMergeEditor merger) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await merger.StartEditingDetailsAsync();
            return (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        private async Task<Guid?> ShowViewEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IViewEditor editor, bool isAddingColumn = false)
        {
            var dialog = await dialogService.ShowAsync<ViewEditorDialog>("Edit View", DialogParameters<ViewEditorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Editor, editor).Add(d => d.IsAddingColumn, isAddingColumn));
            var dialogResult = await dialog.Result;
            // Null covers cancellation, dismissal and data that is not a Guid.
            return dialogResult is null || dialogResult.Canceled
                ? null
                : dialogResult.Data as Guid?;
        }
    }
}
