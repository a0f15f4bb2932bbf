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
    /// <summary>
    /// Members of this extension block are called as instance methods on an IDialogService, and
    /// dialogService names that receiver inside every body.
    /// </summary>
    extension(IDialogService dialogService)
    {
        // Returns a list rather than a nullable id, so callers get zero or one view id: the view
        // editor's Guid? becomes [id] when confirmed and [] when it is null.
        public Task<IReadOnlyList<Guid>> ShowAddViewColumnDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid viewId) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            // This uses the same editor start as ShowModifyViewDialogAsync; only the
            // isAddingColumn flag passed below sets the two apart.
            var editor = await clientSession.StartModifyingViewAsync(viewId);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor, isAddingColumn: true) is { } editedViewId ? [editedViewId] : [];
        });

        public Task<bool> ShowActionsDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await clientSession.StartEditingActionsAsync();
            // FromConfigurations seeds the parameters from BlazorDialog.For(blazorFramework)
            // before the session and the live editor are added, so the dialog works on the editor
            // started just above.
            var dialog = await dialogService.ShowAsync<ActionsDialog>("Actions", DialogParameters<ActionsDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.Editor, editor));
            var dialogResult = await dialog.Result;
            // Anything but an explicit true cancels the actions editing session.
            if (dialogResult?.Data is not true)
                editor.Dispose();
            // A null result and a canceled dialog both give false here, which matches the disposal
            // condition above.
            return dialogResult?.Data is true;
        });

        // Runs asyncAction inside a BusyDialog typed on Unit, because the action yields no value.
        // With backdrop clicks and Escape turned off, neither of them can close the dialog.
        public Task ShowBusyDialogAsync(string caption, string text, Func<Task> asyncAction, Color color = Color.Default, string? animationPath = null, string? animationWidth = null, string? animationHeight = null) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            // Apart from an Exception in Data, every outcome, including a cancel or other data,
            // completes the returned task normally.
            var dialog = await dialogService.ShowAsync<BusyDialog<Unit>>
            (
                caption,
                new DialogParameters<BusyDialog<Unit>>().Add(d => d.AnimationHeight, animationHeight)
                                                        .Add(d => d.AnimationPath, animationPath)
                                                        .Add(d => d.AnimationWidth, animationWidth)
                                                        .Add(d => d.AsyncAction, asyncAction)
                                                        .Add(d => d.Caption, caption)
                                                        .Add(d => d.Color, color)
                                                        .Add(d => d.Text, text),
                new DialogOptions
                {
                    BackdropClick = false,
                    CloseOnEscapeKey = false,
                    MaxWidth = MaxWidth.Small
                }
            );
            // An exception the dialog passes back is rethrown, as the generic overload does.
            if ((await dialog.Result)?.Data is Exception ex)
                ExceptionDispatchInfo.Capture(ex).Throw();
        });

        // Generic form: the dialog runs asyncFunc and passes its value back as Data, which becomes
        // the returned task's result.
        public Task<T> ShowBusyDialogAsync<T>(string caption, string text, Func<Task<T>> asyncFunc, Color color = Color.Default, string? animationPath = null, string? animationWidth = null, string? animationHeight = null) => StaticDispatcher.DispatchAsync(async Task<T> () =>
        {
            var dialog = await dialogService.ShowAsync<BusyDialog<T>>
            (
                caption,
                new DialogParameters<BusyDialog<T>>().Add(d => d.AnimationHeight, animationHeight)
                                                     .Add(d => d.AnimationPath, animationPath)
                                                     .Add(d => d.AnimationWidth, animationWidth)
                                                     .Add(d => d.AsyncFunc, asyncFunc)
                                                     .Add(d => d.Caption, caption)
                                                     .Add(d => d.Color, color)
                                                     .Add(d => d.Text, text),
                new DialogOptions
                {
                    BackdropClick = false,
                    CloseOnEscapeKey = false,
                    MaxWidth = MaxWidth.Small
                }
            );
            var dialogResult = await dialog.Result;
            // Both tests are skipped for a null or canceled result, which then falls through to
            // default.
            if (dialogResult is not null && !dialogResult.Canceled)
            {
                // Example: an asyncFunc that returns 42 with T int gives Data 42, which matches T
                // and is returned. When T is object or Exception, an Exception in Data also
                // matches this test, so it is returned rather than rethrown.
                if (dialogResult.Data is T result)
                    return result;
                // ExceptionDispatchInfo rethrows with the exception's original stack trace, so the
                // caller sees where the work failed rather than this line.
                if (dialogResult.Data is Exception ex)
                    ExceptionDispatchInfo.Capture(ex).Throw();
            }
            // Reached on a cancel, a null result, or Data that is neither T nor Exception; for
            // example null Data never matches T. default! gives null for reference types and
            // zero-like values for value types, so a real default result looks the same as a
            // cancel.
            return default!;
        });

        // The delegate is passed as CancelableAsyncAction, so the dialog supplies the
        // CancellationToken it is called with.
        public Task ShowBusyDialogAsync(string caption, string text, Func<CancellationToken, Task> cancelableAsyncAction, Color color = Color.Default, string? animationPath = null, string? animationWidth = null, string? animationHeight = null) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            var dialog = await dialogService.ShowAsync<BusyDialog<Unit>>
            (
                caption,
                new DialogParameters<BusyDialog<Unit>>().Add(d => d.AnimationHeight, animationHeight)
                                                        .Add(d => d.AnimationPath, animationPath)
                                                        .Add(d => d.AnimationWidth, animationWidth)
                                                        .Add(d => d.CancelableAsyncAction, cancelableAsyncAction)
                                                        .Add(d => d.Caption, caption)
                                                        .Add(d => d.Color, color)
                                                        .Add(d => d.Text, text),
                new DialogOptions
                {
                    BackdropClick = false,
                    CloseOnEscapeKey = false,
                    MaxWidth = MaxWidth.Small
                }
            );
            // The result is awaited only so that the task ends when the dialog closes; its data is
            // not inspected.
            await dialog.Result;
        });

        // Cancelable generic form; the dialog calls cancelableAsyncFunc with its own token.
        public Task<T> ShowBusyDialogAsync<T>(string caption, string text, Func<CancellationToken, Task<T>> cancelableAsyncFunc, Color color = Color.Default, string? animationPath = null, string? animationWidth = null, string? animationHeight = null) => StaticDispatcher.DispatchAsync(async Task<T> () =>
        {
            var dialog = await dialogService.ShowAsync<BusyDialog<T>>
            (
                caption,
                new DialogParameters<BusyDialog<T>>().Add(d => d.AnimationHeight, animationHeight)
                                                     .Add(d => d.AnimationPath, animationPath)
                                                     .Add(d => d.AnimationWidth, animationWidth)
                                                     .Add(d => d.CancelableAsyncFunc, cancelableAsyncFunc)
                                                     .Add(d => d.Caption, caption)
                                                     .Add(d => d.Color, color)
                                                     .Add(d => d.Text, text),
                new DialogOptions
                {
                    BackdropClick = false,
                    CloseOnEscapeKey = false,
                    MaxWidth = MaxWidth.Small
                }
            );
            var dialogResult = await dialog.Result;
            // The result mapping is the same as in the non-cancelable generic overload: T data is
            // returned, Exception data is rethrown, and anything else gives default.
            if (dialogResult is not null && !dialogResult.Canceled)
            {
                if (dialogResult.Data is T result)
                    return result;
                if (dialogResult.Data is Exception ex)
                    ExceptionDispatchInfo.Capture(ex).Throw();
            }
            return default!;
        });

        // Returns true only when the dialog reports Data true; a dismissal without data or a
        // canceled result gives false.
        public Task<bool> ShowCautionDialogAsync(string caption, string text) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // The close button is labelled OK through a DialogConfiguration, next to the caption
            // and text configurations, not through a component parameter.
            var dialog = await dialogService.ShowAsync<CautionDialog>(caption, DialogParameters<CautionDialog>.FromConfigurations(DialogConfiguration.Caption(caption), DialogConfiguration.Text(text), DialogConfiguration.CloseButtonText("OK")));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        // Column shorthand: the view editor's ColumnPatterns and its StartApplyingColumnPattern
        // method group feed the general overload, with noun "Column" and no icon. This method does
        // not dispatch; the general overload does.
        public Task<ColumnPatternDialogResult> ShowColumnPatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IViewEditor editor, IFormulaPatternApplication application, FormulaLabels labels) =>
            dialogService.ShowColumnPatternDialogAsync(blazorFramework, clientSession, editor.ColumnPatterns, editor.StartApplyingColumnPattern, noun: "Column", application, labels);

        // startApplying is called by the dialog with whichever pattern it applies, so the caller
        // decides which application object a pattern produces.
        public Task<ColumnPatternDialogResult> ShowColumnPatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IReadOnlyList<FormulaPattern> patterns, Func<FormulaPattern, IFormulaPatternApplication> startApplying, string noun, IFormulaPatternApplication application, FormulaLabels labels, string? icon = null) => StaticDispatcher.DispatchAsync(async Task<ColumnPatternDialogResult> () =>
        {
            // The noun builds both the caption and, with "a " in front, the Noun parameter:
            // "Column" gives the title "Column Pattern" and the noun "a Column". Closeable(false)
            // is added to the framework configuration.
            var dialog = await dialogService.ShowAsync<ColumnPatternDialog>($"{noun} Pattern", DialogParameters<ColumnPatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Patterns, patterns).Add(d => d.StartApplying, startApplying).Add(d => d.Noun, $"a {noun}").Add(d => d.Icon, icon).Add(d => d.Application, application).Add(d => d.ClientSession, clientSession).Add(d => d.Labels, labels));
            // Any result that is not a ColumnPatternDialogResult, including a null or canceled
            // one, maps to ColumnPatternDialogResult.Canceled instead of null.
            return (await dialog.Result)?.Data as ColumnPatternDialogResult ?? ColumnPatternDialogResult.Canceled;
        });

        // The creating editor is bound to the given scope. The shared view editor returns the new
        // view's id on confirmation and null otherwise.
        public Task<Guid?> ShowCreateViewDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IEntityScope scope) => StaticDispatcher.DispatchAsync(async Task<Guid?> () =>
        {
            var editor = await clientSession.StartCreatingViewAsync(scope);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor);
        });

        // A duplicate starts as a new view with the columns and parameters of the view with this id.
        public Task<Guid?> ShowDuplicateViewDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid viewId) => StaticDispatcher.DispatchAsync(async Task<Guid?> () =>
        {
            var editor = await clientSession.StartDuplicatingViewAsync(viewId);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor);
        });

        // Two dialogs in sequence: a busy dialog first discovers what can be preset, then the
        // preset dialog is shown with the discovered contents.
        public Task<bool> ShowCreatePresetDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // GetPresetContentsAsync returns a ValueTask, and AsTask converts it to fit the
            // Func<Task<T>> busy overload. That overload gives default on cancel or unmatched data
            // and rethrows failures, so an exception during discovery leaves this method uncaught.
            var contents = await dialogService.ShowBusyDialogAsync("Selecting What to Preset", "Please be patient while presettable things are discovered...", () => clientSession.GetPresetContentsAsync().AsTask());
            // When discovery yields null, the method returns false without ever opening the preset
            // dialog.
            if (contents is null)
                return false;
            var dialog = await dialogService.ShowAsync<CreatePresetDialog>("Create Preset", DialogParameters<CreatePresetDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.Contents, contents));
            var dialogResult = await dialog.Result;
            // The dialog has created the preset (and saved it, when asked to) once it returns it.
            return dialogResult?.Data is MemoryStream;
        });

        // The caption serves both as the dialog title and as a component parameter. The task
        // completes when the dialog closes, with no result.
        public Task ShowErrorDialogAsync(string caption, string text) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            var dialog = await dialogService.ShowAsync<ErrorDialog>(caption, new DialogParameters<ErrorDialog> { { d => d.Caption, caption }, { d => d.Text, text } });
            await dialog.Result;
        });

        // The workspace name goes to the dialog unchanged; the method returns true only when Data
        // is true.
        public Task<bool> ShowExportToExcelDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, string workspaceName) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<ExportToExcelDialog>("Export...", DialogParameters<ExportToExcelDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.WorkspaceName, workspaceName));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        // The builder and text come from the caller rather than being started here, so this method
        // creates and disposes nothing of its own.
        public Task<bool> ShowFormulaBuilderDialogAsync(IBlazorFramework blazorFramework, IFormulaBuilder builder, IFormulaText text, string caption, string description, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<FormulaBuilderDialog>(caption, DialogParameters<FormulaBuilderDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Builder, builder).Add(d => d.Description, description).Add(d => d.Labels, labels).Add(d => d.Text, text));
            return (await dialog.Result)?.Data is true;
        });

        // Canceled is not checked, so whatever Data the result carries comes back untyped. A null
        // result, or one without data, gives null.
        public Task<object?> ShowFormulaChoiceDialogAsync(IBlazorFramework blazorFramework, IFormulaBuilderSlot slot, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<object?> () =>
        {
            var dialog = await dialogService.ShowAsync<FormulaChoiceDialog>("Choose Element", DialogParameters<FormulaChoiceDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Labels, labels).Add(d => d.Slot, slot));
            return (await dialog.Result)?.Data;
        });

        public Task<string?> ShowGrindstone4PasswordDialogAsync(string fileName, bool isRetry) => StaticDispatcher.DispatchAsync(async Task<string?> () =>
        {
            // FileName and IsRetry go to the dialog as they are given.
            var dialog = await dialogService.ShowAsync<Grindstone4PasswordDialog>("Import Grindstone Database", new DialogParameters<Grindstone4PasswordDialog> { { d => d.FileName, fileName }, { d => d.IsRetry, isRetry } });
            var dialogResult = await dialog.Result;
            // A cancel and non-string data both give null, so null means there is no password to
            // try.
            return dialogResult is null || dialogResult.Canceled ? null : dialogResult.Data as string;
        });

        // Same shape as ShowErrorDialogAsync, with the InfoDialog component in place of
        // ErrorDialog.
        public Task ShowInfoDialogAsync(string caption, string text) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            var dialog = await dialogService.ShowAsync<InfoDialog>(caption, new DialogParameters<InfoDialog> { { d => d.Caption, caption }, { d => d.Text, text } });
            await dialog.Result;
        });

        public Task<string?> ShowNewFolioDialogAsync(NewFolioPurpose purpose = NewFolioPurpose.Creating, string? initialName = null) => StaticDispatcher.DispatchAsync(async Task<string?> () =>
        {
            // The caption comes from Purposes for this purpose and falls back to "New Folio" when
            // there is no entry. The purpose and the optional initial name are also passed as
            // parameters.
            var dialog = await dialogService.ShowAsync<NewFolioDialog>(Purposes.TryGetValue(purpose, out var p) ? p.Caption : "New Folio", new DialogParameters<NewFolioDialog>().Add(d => d.InitialName, initialName).Add(d => d.Purpose, purpose));
            var dialogResult = await dialog.Result;
            // Any string in Data is returned without checking Canceled; data of any other kind
            // gives null.
            return dialogResult?.Data as string;
        });

        // prepare runs synchronously on the new editor before the dialog opens, so its changes are
        // in place when the dialog receives the editor.
        public Task<Guid?> ShowModifyViewDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid viewId, Action<IViewEditor>? prepare = null) => StaticDispatcher.DispatchAsync(async Task<Guid?> () =>
        {
            var editor = await clientSession.StartModifyingViewAsync(viewId);
            prepare?.Invoke(editor);
            return await dialogService.ShowViewEditorDialogAsync(blazorFramework, clientSession, editor);
        });

        public Task<bool?> ShowQuestionDialogAsync(string caption, string text, bool allowCancel = false) => StaticDispatcher.DispatchAsync(async Task<bool?> () =>
        {
            // The dialog is Small when a cancel choice is offered and ExtraSmall otherwise;
            // allowCancel also goes to the dialog as AllowCancel.
            var dialog = await dialogService.ShowAsync<QuestionDialog>(caption, new DialogParameters<QuestionDialog> { { d => d.AllowCancel, allowCancel }, { d => d.Caption, caption }, { d => d.Text, text } }, new DialogOptions { MaxWidth = allowCancel ? MaxWidth.Small : MaxWidth.ExtraSmall });
            var dialogResult = await dialog.Result;
            // The answer has three values: null for a null or canceled result, otherwise Data as
            // bool?. That cast also gives null when Data is not a bool.
            return dialogResult is null || dialogResult.Canceled
                ? null
                : dialogResult.Data as bool?;
        });

        // The draft goes to the dialog together with labels and session; the method returns true
        // only when Data is true.
        public Task<bool> ShowSavePatternDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IFormulaPatternDraft draft, FormulaLabels labels) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var dialog = await dialogService.ShowAsync<SavePatternDialog>("Save Formula Pattern", DialogParameters<SavePatternDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Draft, draft).Add(d => d.Labels, labels).Add(d => d.ClientSession, clientSession));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<Tuple<string, ILifetimeScope>?> ShowSelectWorkspaceDialogAsync(IBlazorFramework blazorFramework, bool allowCancel) => StaticDispatcher.DispatchAsync(async Task<Tuple<string, ILifetimeScope>?> () =>
        {
            // allowCancel feeds both the Closeable configuration and the dialog's AllowCancel
            // parameter, so with false the dialog is neither closeable nor offers a cancel.
            var dialog = await dialogService.ShowAsync<SelectWorkspaceDialog>("Select Workspace", DialogParameters<SelectWorkspaceDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(allowCancel)).Add(d => d.AllowCancel, allowCancel));
            var dialogResult = await dialog.Result;
            // This is a direct cast rather than as: null Data becomes null, but non-null Data of
            // another type throws InvalidCastException.
            return dialogResult is null || dialogResult.Canceled ? null : (Tuple<string, ILifetimeScope>?)dialogResult.Data;
        });

        public Task ShowSettingsDialogAsync(string? selectedCategory = null) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            // With a null selectedCategory, the dialog gets null for SelectedCategory.
            var dialog = await dialogService.ShowAsync<SettingsDialog>("Settings", new DialogParameters<SettingsDialog> { { d => d.SelectedCategory, selectedCategory } });
            await dialog.Result;
        });

        public Task<SetupWorkspaceDialogResult> ShowSetupWorkspaceDialogAsync(IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<SetupWorkspaceDialogResult> () =>
        {
            // Unlike most methods here, this one takes no framework argument and uses no
            // BlazorDialog configuration; the dialog gets only Closeable(false) and the session.
            var dialog = await dialogService.ShowAsync<SetupWorkspaceDialog>("Present the Problem to Yourself", DialogParameters<SetupWorkspaceDialog>.FromConfigurations(DialogConfiguration.Closeable(false)).Add(d => d.ClientSession, clientSession));
            var dialogResult = await dialog.Result;
            // Any outcome that is not a SetupWorkspaceDialogResult is replaced by
            // SetupWorkspaceDialogResult.Create(), so the caller gets a result object instead of
            // null.
            return dialogResult?.Data as SetupWorkspaceDialogResult ?? SetupWorkspaceDialogResult.Create();
        });

        public Task ShowSuccessDialogAsync(string caption, string text) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            var dialog = await dialogService.ShowAsync<SuccessDialog>(caption, new DialogParameters<SuccessDialog> { { d => d.Caption, caption }, { d => d.Text, text } });
            await dialog.Result;
        });

        public Task<bool> ShowTimingFormulasDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // The timing formulas editor is started before the dialog and passed in with the
            // session; the method returns true only when Data is true.
            var formulasEditor = await clientSession.StartEditingTimingFormulasAsync();
            var dialog = await dialogService.ShowAsync<TimingFormulasDialog>("Timing Formulas", DialogParameters<TimingFormulasDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.ClientSession, clientSession).Add(d => d.Editor, formulasEditor));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<IReadOnlyList<Guid>> ShowCreateChoiceDialogAsync(IBlazorFramework blazorFramework, IEntityEditorField field) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            // StartCreatingChoiceAsync may return null. That case skips the dialog and returns [];
            // otherwise the shared entity editor returns the created or modified ids.
            var editor = await field.Editor.StartCreatingChoiceAsync(field);
            return editor is null ? [] : await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor);
        });

        // The first editor is started right away, and the lambda starts another with the same
        // captured scope and defaults each time the dialog invokes StartCreatingNextAsync.
        public Task<IReadOnlyList<Guid>> ShowCreateEntityDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IEntityScope scope, IReadOnlyDictionary<IntrinsicValue, object?>? defaults = null) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
            await dialogService.ShowEntityEditorDialogAsync(blazorFramework, await clientSession.StartCreatingEntityAsync(scope, defaults), () => clientSession.StartCreatingEntityAsync(scope, defaults)));

        public Task<IReadOnlyList<Guid>> ShowCreateTraitDialogAsync(IBlazorFramework blazorFramework, IEntityEditor editor) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            // A null trait editor skips the dialog and gives [].
            var traitEditor = await editor.StartCreatingTraitAsync();
            return traitEditor is null ? [] : await dialogService.ShowEntityEditorDialogAsync(blazorFramework, traitEditor);
        });

        public Task<IReadOnlyList<Guid>> ShowCreateWorkItemToTimeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, string? name, Guid? nameTraitId) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            // The editor is for the built-in WorkItem scope, and its Initialization is awaited
            // before TraitFields is read, so the search below runs on an initialized editor.
            var editor = await clientSession.StartCreatingEntityAsync(new BuiltInEntityScope(BuiltInType.WorkItem));
            await editor.Initialization;
            // The name goes to the given trait's field, or without one to the work item's name (its required trait
            // field); where the editor has no such field it is silently skipped. A null name is still set.
            if (editor.TraitFields.FirstOrDefault(field => field.Source.IsT1 && (nameTraitId is { } nonNullNameTraitId ? field.Source.AsT1 == nonNullNameTraitId : field.IsRequired)) is { } nameTraitField)
                nameTraitField.Value = name;
            return await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor);
        });

        private async Task<IReadOnlyList<Guid>> ShowEntityEditorDialogAsync(IBlazorFramework blazorFramework, IEntityEditor editor, Func<ValueTask<IEntityEditor>>? startCreatingNextAsync = null, string? caption = null)
        {
            // The default caption comes from the scope, for example BuiltInType.WorkItem gives
            // "WorkItem", which Humanize with title casing turns into "Work Item", so the caption
            // is "Edit Work Item". Any non-built-in scope gives "Edit List Value".
            caption ??= "Edit " + (editor.Scope is BuiltInEntityScope scope ? scope.BuiltInType.ToString() : "List Value").Humanize(LetterCasing.Title);
            // StartCreatingNextAsync is null unless the caller supplies it, and here only
            // ShowCreateEntityDialogAsync does.
            var dialog = await dialogService.ShowAsync<EntityEditorDialog>(caption, DialogParameters<EntityEditorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Editor, editor).Add(d => d.StartCreatingNextAsync, startCreatingNextAsync));
            var dialogResult = await dialog.Result;
            // Only a confirmed dialog yields ids: those it created, or else those it modified. The time slice
            // overloads count any entry as success.
            return dialogResult?.Data is IReadOnlyList<Guid> entityIds
                ? entityIds.Count > 0 ? entityIds : editor.EntityIds
                : [];
        }

        public Task<IReadOnlyList<Guid>> ShowModifyEntitiesDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IEntityScope scope, IReadOnlyList<Guid> entityIds) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            // One editor covers all the given ids in the scope; a confirmed dialog that reports no
            // created ids hands back the editor's EntityIds.
            var editor = await clientSession.StartModifyingEntitiesAsync(scope, entityIds);
            return await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor);
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, ITimeframeEditorTimeSlice timeSlice) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // A null editor skips the dialog and gives false; otherwise a non-empty id list from
            // the shared helper counts as success.
            var editor = await timeSlice.StartEditingTraitValuesAsync();
            return editor is not null && (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        // Edits the timeframe around an existing time slice, with canCommitUnchanged set to true.
        public Task<IReadOnlyList<Guid>> ShowTimeframeEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid timeSliceId, string caption) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
            await dialogService.ShowTimeframeEditorDialogAsync(blazorFramework, clientSession, await clientSession.StartEditingTimeframeAsync(timeSliceId), caption, true));

        // Edits one person's timeframe over range; canCommitUnchanged stays false.
        public Task<IReadOnlyList<Guid>> ShowTimeframeEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, Guid personId, DateTimeOffsetRange range, string caption) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
            await dialogService.ShowTimeframeEditorDialogAsync(blazorFramework, clientSession, await clientSession.StartEditingTimeframeAsync(personId, range), caption));

        // Not dispatched itself. Returns the time slices the commit wrote when the dialog commits.
        public async Task<IReadOnlyList<Guid>> ShowTimeframeEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, ITimeframeEditor editor, string caption, bool canCommitUnchanged = false)
        {
            // CanCommitUnchanged goes to the dialog with the session and editor, under
            // Closeable(false) and the framework configuration.
            var dialog = await dialogService.ShowAsync<TimeframeEditorDialog>(caption, DialogParameters<TimeframeEditorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.CanCommitUnchanged, canCommitUnchanged).Add(d => d.ClientSession, clientSession).Add(d => d.Editor, editor));
            var dialogResult = await dialog.Result;
            // Anything other than a Guid list, including a null or canceled result, yields [].
            return dialogResult?.Data as IReadOnlyList<Guid> ?? [];
        }

        public Task<bool> ShowSupportRequestDialogAsync(IBlazorFramework blazorFramework, SupportRequestKind kind, PendingCrashReport? crashReport = null) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // Enhancement gives "Send a Feedback to Support", Crash gives "Send a Crash Report
            // to Support", and any other kind gives "Send a Query or Issue to Support".
            var dialog = await dialogService.ShowAsync<SupportRequestDialog>($"Send a {(kind is SupportRequestKind.Enhancement ? "Feedback" : kind is SupportRequestKind.Crash ? "Crash Report" : "Query or Issue")} to Support", DialogParameters<SupportRequestDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.CrashReport, crashReport).Add(d => d.Kind, kind));
            var dialogResult = await dialog.Result;
            // The crash report is optional and is passed as null when omitted; the method returns
            // true only when Data is true.
            return dialogResult?.Data is true;
        });

        public Task<IReadOnlyList<Guid>> ShowFillGapsDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IGapDetector detector, IReadOnlyList<DetectedGap> gaps) => StaticDispatcher.DispatchAsync(async Task<IReadOnlyList<Guid>> () =>
        {
            // The filler is started for exactly the gaps given, before the dialog opens.
            var gapFiller = await detector.StartFillingAsync(gaps);
            var dialog = await dialogService.ShowAsync<FillGapsDialog>("Fill Detected Gap", DialogParameters<FillGapsDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.ClientSession, clientSession).Add(d => d.Filler, gapFiller));
            var dialogResult = await dialog.Result;
            // The result is the id list the dialog returns, or [] for any other outcome.
            return dialogResult?.Data as IReadOnlyList<Guid> ?? [];
        });

        public Task ShowGapDetectorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task () =>
        {
            // The detector is started from the session and handed to the dialog; the method
            // returns nothing, so nothing about the dialog's outcome reaches the caller.
            var detector = await clientSession.StartDetectingGapsAsync();
            var dialog = await dialogService.ShowAsync<GapDetectorDialog>("Gap Detector", DialogParameters<GapDetectorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.Detector, detector));
            await dialog.Result;
        });

        public Task<bool> ShowMergeTimeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IReadOnlyList<Guid> timeSliceIds) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // The merger is started over the given time slice ids before the dialog opens; the
            // method returns true only when Data is true.
            var merger = await clientSession.StartMergingTimeSlicesAsync(timeSliceIds);
            var dialog = await dialogService.ShowAsync<MergeTimeDialog>("Merge Time", DialogParameters<MergeTimeDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.Merger, merger));
            var dialogResult = await dialog.Result;
            return dialogResult?.Data is true;
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, IMergeEditor merger) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // Same mapping as the time slice overload: a null editor gives false, and a non-empty
            // id list gives true.
            var editor = await merger.StartEditingTraitValuesAsync();
            return editor is not null && (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        public Task<bool> ShowTimeSliceDetailsDialogAsync(IBlazorFramework blazorFramework, IGapFiller gapFiller) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // The trait value editor comes from the gap filler; null skips the dialog.
            var editor = await gapFiller.StartEditingTraitValuesAsync();
            return editor is not null && (await dialogService.ShowEntityEditorDialogAsync(blazorFramework, editor)).Count > 0;
        });

        // Wraps the editor-taking timeframe overload, which does not dispatch itself, in the
        // dispatcher, with a fixed caption and canCommitUnchanged true.
        public Task<IReadOnlyList<Guid>> ShowResolveAwayTimeframeDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, ITimeframeEditor editor) => StaticDispatcher.DispatchAsync(() => dialogService.ShowTimeframeEditorDialogAsync(blazorFramework, clientSession, editor, "While You Were Away", true));

        public Task<bool> ShowWelcomeBackDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            // The editor covers the away, from leaving to returning (or to now while not yet back).
            var timeframeEditor = await clientSession.StartResolvingAwayAsync();
            var dialog = await dialogService.ShowAsync<WelcomeBackDialog>("Welcome Back", DialogParameters<WelcomeBackDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.Editor, timeframeEditor));
            var dialogResult = await dialog.Result;
            // Requires a non-null, non-canceled result whose Data is exactly true.
            return dialogResult is not null && !dialogResult.Canceled && dialogResult.Data is true;
        });

        // Shared by the create, duplicate, modify and add-column methods. It is not dispatched
        // itself, and each of those callers dispatches around it.
        private async Task<Guid?> ShowViewEditorDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession, IViewEditor editor, bool isAddingColumn = false)
        {
            var dialog = await dialogService.ShowAsync<ViewEditorDialog>("Edit View", DialogParameters<ViewEditorDialog>.FromConfigurations(BlazorDialog.For(blazorFramework), DialogConfiguration.Closeable(false)).Add(d => d.Editor, editor).Add(d => d.IsAddingColumn, isAddingColumn).Add(d => d.ClientSession, clientSession));
            var dialogResult = await dialog.Result;
            // Returns the view id only for a non-null, non-canceled result; Data that is not a
            // Guid also gives null.
            return dialogResult is null || dialogResult.Canceled
                ? null
                : dialogResult.Data as Guid?;
        }

        public Task<bool> ShowStatusesDialogAsync(IBlazorFramework blazorFramework, IClientSession clientSession) => StaticDispatcher.DispatchAsync(async Task<bool> () =>
        {
            var editor = await clientSession.StartEditingStatusesAsync();
            // Initialization is awaited before the dialog opens, so the dialog receives an editor
            // that has finished initializing.
            await editor.Initialization;
            var dialog = await dialogService.ShowAsync<StatusesDialog>("Status Editor", DialogParameters<StatusesDialog>.FromConfigurations(BlazorDialog.For(blazorFramework)).Add(d => d.ClientSession, clientSession).Add(d => d.Editor, editor));
            var dialogResult = await dialog.Result;
            // The editor is disposed on a null or canceled result or any Data other than true.
            // That is the exact complement of the returned condition, so the editor stays alive
            // only when true is returned.
            if (dialogResult is null || dialogResult.Canceled || (dialogResult.Data is not true))
                editor.Dispose();
            return dialogResult is not null && !dialogResult.Canceled && dialogResult.Data is true;
        });
    }
}
