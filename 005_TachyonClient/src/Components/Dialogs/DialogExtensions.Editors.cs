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

        public Task<IReadOnlyList<Guid>> ShowCreateChoiceDialogAsync(IBlazorFramework blazorFramework, IEntityEditorField field) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            var editor = await field.ValueEntityEditorAsync();
            return await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor);
        });

        // The first editor is created eagerly. The factory lets the dialog start creating further
        // entities with the same scope and defaults.
        public Task<IReadOnlyList<Guid>> ShowCreateEntityDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IEntityScope scope, IReadOnlyDictionary<IntrinsicValue, object?>? defaults = null) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
            await dialogService.ShowEntityEditorDialogAsync(blazorFramework, await clientSession.StartCreatingEntityAsync(scope, defaults), () => clientSession.StartCreatingEntityAsync(scope, defaults)));

        public Task<IReadOnlyList<Guid>> ShowCreateTraitDialogAsync(IBlazorFramework blazorFramework, IEntityEditor editor) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            var traitEditor = await editor.StartCreatingTraitAsync();
            return await dialogService.ShowEntityEditorDialogAsync(blazorFramework, traitEditor);
        });

        public Task<IReadOnlyList<Guid>> ShowCreateWorkItemToTimeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, string? name, Guid? nameTraitId) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            var editor = await clientSession.StartCreatingEntityAsync(Scope<WorkItemToTime>.New);
            // The name is applied only when a trait id is given and the editor has a field for
            // that trait. Otherwise it is silently skipped. A null name is still set.
            if (nameTraitId is { } nonNullNameTraitId && editor.Fields.FirstOrDefault(field => field.TraitId == nonNullNameTraitId) is { } nameTraitField)
                await nameTraitField.SetValueAsync(name);
            return await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor);
        });

        // Without a caption, the entity type's public name is humanized, so "WorkItem" becomes
        // "Edit Work Item".
        private async Task<IReadOnlyList<Guid>> ShowEntityEditorDialogAsync(IBlazorFramework blazorFramework, IEntityEditor editor, Func<ValueTask<IEntityEditor>>? startCreatingNextAsync = null, string? caption = null)
        {
            caption ??= "Edit " + editor.Scope.EntityType.GetPublicName().Humanize(LetterCasing.Title);
            var dialog = await dialogService.ShowAsync<EntityEditorDialog>(caption, DialogParameters<EntityEditorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Editor, editor).Add(d => d.StartCreatingNextAsync, startCreatingNextAsync));
            var dialogResult = await dialog.Result;
            // Only a confirmed dialog yields ids. Both ids give two entries, Entity first, then
            // NewEntityId; one id gives one entry; neither gives an empty list. The time slice
            // overloads count any entry as success.
            return dialogResult?.Data is true
                ? editor.NewEntityId is not null
                    ? editor.Entity is not null
                        ? [editor.Entity.Value, editor.NewEntityId.Value]
                        : [editor.NewEntityId.Value]
                    : editor.Entity is not null
                        ? [editor.Entity.Value]
                        : []
                : [];
        }

        public Task<IReadOnlyList<Guid>> ShowFillGapsDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IGapDetector detector, IReadOnlyList<DetectedGap> gaps) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            var gapFiller = await clientSession.StartFillingGapAsync(detector, gaps);
            var dialog = await dialogService.ShowAsync<GapFillerDialog>("Fill Detected Gap", DialogParameters<GapFillerDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Filler, gapFiller));
            var dialogResult = await dialog.Result;
            // Data that is not a Guid list, including a dismissal, becomes an empty list.
            return dialogResult?.Data as IReadOnlyList<Guid> ?? [];
        });

        public Task ShowGapDetectorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            var detector = await clientSession.StartEditingGapDetectorAsync();
            var dialog = await dialogService.ShowAsync<GapDetectorDialog>("Gap Detector", DialogParameters<GapDetectorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.Detector, detector));
            await dialog.Result;
        });

        public Task<bool> ShowMergeTimeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IReadOnlyList<Guid> timeSliceIds) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var merger = await clientSession.StartMergingTimeAsync(timeSliceIds);
            var dialog = await dialogService.ShowAsync<MergeTimeDialog>("Merge Time", DialogParameters<MergeTimeDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.Merger, merger));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<IReadOnlyList<Guid>> ShowModifyEntitiesDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IEntityScope scope, IReadOnlyList<Guid> entityIds) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            var editor = await clientSession.StartEditingEntityAsync(scope, entityIds);
            return await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor);
        });

        // The editor is passed in already started, and uncommitted changes may be committed
        // unchanged.
        public Task<IReadOnlyList<Guid>> ShowResolveAwayTimeframeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, ITimeframeEditor editor) => StaticDispatcher.DispatchAsync(() => dialogService.ShowTimeframeEditorDialogAsync(blazorFramework, clientSession, editor, "While You Were Away", true));

        public Task<bool> ShowSavePatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IActionPatternDraft draft, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<SavePatternDialog>(draft.IsLoaded ? "Save Action Pattern" : "Save Action Pattern For Later", DialogParameters<SavePatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Draft, draft).Add(d => d.Labels, labels));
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

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, ITimeframeEditorTimeSlice timeSlice) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await timeSlice.StartEditingDetailsAsync();
            // True when the editor dialog confirmed and yielded at least one id.
            return (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, IGapFiller gapFiller) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await gapFiller.StartEditingDetailsAsync();
            return (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, IMergeEditor merger) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await merger.StartEditingDetailsAsync();
            return (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        // Opening by time slice id allows committing unchanged; the person-and-range overload
        // below leaves that off.
        public Task<IReadOnlyList<Guid>> ShowTimeframeEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid timeSliceId, string caption) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
            await dialogService.ShowTimeframeEditorDialogAsync(blazorFramework, clientSession, await clientSession.StartEditingTimeframeAsync(timeSliceId), caption, true));

        public Task<IReadOnlyList<Guid>> ShowTimeframeEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid personId, DateTimeOffsetRange range, string caption) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
            await dialogService.ShowTimeframeEditorDialogAsync(blazorFramework, clientSession, await clientSession.StartEditingTimeframeAsync(personId, range), caption));

        // Not dispatched itself. Returns the editor's entity id only when the dialog returns true
        // and the editor has an entity.
        private async Task<IReadOnlyList<Guid>> ShowTimeframeEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, ITimeframeEditor editor, string caption, bool canCommitUnchanged = false)
        {
            var dialog = await dialogService.ShowAsync<TimeframeEditorDialog>(caption, DialogParameters<TimeframeEditorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.CanCommitUnchanged, canCommitUnchanged).Add(d => d.Editor, editor));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true
                ? editor.Entity is not null
                    ? [editor.Entity.Value]
                    : []
                : [];
        }

        public Task<bool> ShowTimingFormulasDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var formulasEditor = await clientSession.StartEditingTimingFormulasAsync();
            var dialog = await dialogService.ShowAsync<TimingFormulasDialog>("Timing Formulas", DialogParameters<TimingFormulasDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Formulas, formulasEditor));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowWelcomeBackDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var lapse = clientSession.Lapse;
            ITimeframeEditor timeframeEditor;
            // Without a lapse a default timeframe editor is used. With one, the editor covers the
            // lapse's start to end and is named after its humanized form.
            if (lapse is null)
                timeframeEditor = await clientSession.StartEditingTimeframeAsync();
            else
            {
                timeframeEditor = await clientSession.StartEditingTimeframeAsync("Welcome Back - " + lapse.Humanize(), lapse.StartedAt, lapse.EndedAt);
                // Sources are always left in the time zone for a lapse; the property is only
                // assigned when it is currently false.
                if (!timeframeEditor.SourcesAreInTimeZone)
                    timeframeEditor.SourcesAreInTimeZone = true;
            }
            // The principal's name is the caption.
            var dialog = await dialogService.ShowAsync<WelcomeBackDialog>(clientSession.PrincipalName, DialogParameters<WelcomeBackDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.TimeframeEditor, timeframeEditor));
            var dialogResult = await dialog.Result;
            // Only a non-canceled dialog returning true counts as accepted.
            return dialogResult is not null && !dialogResult.Canceled && dialogResult.Data is true;
        });
    }
}
