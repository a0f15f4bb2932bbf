/*
 * Lets a person edit the statuses held by an IStatusesEditor and commit them. The formula labels
 * are built from the client session when the component initializes and are disposed with it. The
 * add, change-answers and save-as-pattern handlers do nothing until those labels exist.
 * OnParametersSet passes the editor's Statuses to Watch, which hands back watchedStatuses. OK
 * commits through the editor and closes the dialog only when the commit succeeds.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
///     Edits the statuses shown for each person, each with a formula for what it says and one for who can see it.
/// </summary>
public partial class StatusesDialog : ReactiveComponentBase
{
    const string formulaDescription = "What each person's status says. People can be alerted when it changes from empty or false to something else.";
    const string visibilityDescription = "People can see this status when this is true. Leave it empty to let everyone see it.";

    bool isCommitting;
    FormulaLabels? labels;
    readonly Dictionary<IStatusesEditorStatus, (IFormulaNode, bool)> recognitions = new();

    /// <summary>
    /// OK is enabled only while no commit is running and the editor reports itself valid. A null
    /// editor disables it.
    /// </summary>
    bool CanCommit => !isCommitting && Editor is { IsValid: true };

    [Parameter, EditorRequired] public IClientSession? ClientSession { get; set; }
    [Parameter, EditorRequired] public IStatusesEditor? Editor { get; set; }
    [CascadingParameter] IMudDialogInstance? MudDialog { get; set; }

    [Inject] IDialogService DialogService { get; set; } = default!;
    [Inject] IBlazorFramework BlazorFramework { get; set; } = default!;

    async Task HandleAddOnClickAsync()
    {
        if (Editor is null || labels is null)
            return;
        // A new status starts with a constant false formula.
        Editor.CreateStatus("New status", new FormulaBooleanNode(false));
        await InvokeAsync(StateHasChanged);
    }

    async Task HandleChangeAnswersOnClickAsync(IStatusesEditorStatus status)
    {
        if (Editor is null || labels is null)
            return;
        // The pattern dialog opens only when the status recognizes an application. The status
        // changes only when that dialog returns one, so cancelling leaves it untouched.
        if (status.Recognize() is { } application && (await DialogService.ShowColumnPatternDialogAsync(BlazorFramework, ClientSession!, Editor.Patterns, Editor.StartApplyingPattern, "Status", application, labels)).Application is { } answered)
            status.Apply(answered);
    }

    async Task HandleOkOnClickAsync()
    {
        if (Editor is null || isCommitting)
            return;
        // Guards against a second click starting another commit while the first is awaited. The
        // finally block clears it even if CommitAsync throws and rerenders so OK is re-enabled.
        isCommitting = true;
        bool success;
        try
        {
            success = await Editor.CommitAsync();
        }
        finally
        {
            isCommitting = false;
            await InvokeAsync(StateHasChanged);
        }
        // On failure the dialog stays open so the person can correct and retry.
        if (!success)
            return;
        MudDialog?.Close(DialogResult.Ok(true));
    }

    async Task HandleSaveAsPatternOnClickAsync(IStatusesEditorStatus status)
    {
        if (ClientSession is null || Editor is null || labels is null)
            return;
        await DialogService.ShowSavePatternDialogAsync(BlazorFramework, ClientSession, Editor.StartDraftingPattern(status), labels);
    }

    System.Collections.ObjectModel.ReadOnlyObservableCollection<IStatusesEditorStatus>? watchedStatuses;

    protected override void OnParametersSet() =>
        Watch(Editor?.Statuses, out watchedStatuses);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            labels?.Dispose();
        base.Dispose(disposing);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Created after base initialization; handlers return early while this is still null.
        labels = new FormulaLabels(ClientSession!);
    }
}
