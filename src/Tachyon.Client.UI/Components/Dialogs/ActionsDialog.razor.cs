/*
 * Edits a set of actions in a MudBlazor dialog through an IActionsEditor, with click handlers that
 * add actions and writes, save an action as a pattern through a second dialog, and commit. The
 * component watches the editor so it renders again as the editor's state changes. It loads formula
 * labels once on initialization and passes them to the pattern dialog. OK is enabled only through
 * CanCommit, and a successful commit closes the dialog with true.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Client.Components.Controls;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Dialogs;

public partial class ActionsDialog : ReactiveComponentBase
{
    const string actionsDescription = "Shortcuts people use from a view's toolbar or a row's menu to write trait values in one step.";
    const string predicateDescription = "The action writes only to targets for which this is true. Leave it empty to write to every target. A target this can't be worked out for is skipped.";
    const string targetDescription = "The assignment, person, time slice or work item each row's writes go to.";
    const string valueDescription = "Worked out for each target when the action is used. Now() is the same moment for every target.";

    /// <summary>
    /// Set while a commit runs so CanCommit is false and OK can't start a second commit.
    /// </summary>
    bool isCommitting;
    Tachyon.Client.Components.Controls.FormulaLabels? labels;

    /// <summary>
    /// For example, a changed but invalid editor, or any editor while a commit runs, leaves OK
    /// disabled.
    /// </summary>
    bool CanCommit => isCommitting is false && Editor!.IsChanged && Editor.IsValid;

    [Parameter]
    public IClientSession? ClientSession { get; set; }

    [Parameter]
    public IActionsEditor? Editor { get; set; }

    [CascadingParameter]
    IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// With three actions, the new one is named Action 4.
    /// </summary>
    void HandleAddOnClick() =>
        // No action-pattern form exists: a new action writes to work item rows and is named by its position.
        Editor!.CreateAction($"Action {Editor.Actions.Count + 1}", new BuiltInEntityScope(BuiltInType.WorkItem), new ActionTarget { Kind = ActionTargetKind.Row });

    void HandleAddWriteOnClick(IActionsEditorAction action, Guid traitId) =>
        action.CreateWrite(traitId, null!);

    async Task HandleOkOnClickAsync()
    {
        var editor = Editor!;
        isCommitting = true;
        // Renders before the await so the disabled OK shows while the commit runs.
        StateHasChanged();
        bool result;
        try
        {
            result = await Task.Run(() => editor.CommitAsync());
        }
        finally
        {
            // Cleared even when the commit throws, so OK can be used again.
            isCommitting = false;
        }
        // A false result leaves the dialog open.
        if (result)
            MudDialog!.Close(true);
    }

    async Task HandleSaveAsPatternOnClickAsync(IActionsEditorAction action)
    {
        var dialog = await DialogService.ShowAsync<SavePatternDialog>("Save Action Pattern", DialogParameters<SavePatternDialog>.FromConfigurations(BlazorDialog.For(BlazorFramework)).Add(d => d.ActionDraft, Editor!.StartDraftingPattern(action)).Add(d => d.ClientSession, ClientSession).Add(d => d.Labels, labels));
        await dialog.Result;
    }

    /// <summary>
    /// The dialog renders again as the editor's state changes, so OK follows the formulas' validity.
    /// </summary>
    protected override void OnParametersSet() => Watch(Editor, out _);

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The labels are built and loaded before they are assigned, so the labels field stays null
        // until loading finishes.
        var formulaLabels = new FormulaLabels(ClientSession!);
        await formulaLabels.InitializeAsync();
        // Labels are set on the framework's dispatcher, then one render shows them.
        await InvokeAsync(() =>
        {
            labels = formulaLabels;
            StateHasChanged();
        });
    }
}
