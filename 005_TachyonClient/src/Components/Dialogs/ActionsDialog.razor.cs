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
using Tachyon.Services.Editors;
using Format = ActionText.V1.Format;

namespace Tachyon.Client.Components.Dialogs;

public partial class ActionsDialog : ReactiveComponentBase
{
    const string actionsDescription = "Shortcuts people use from a view's toolbar or a row's menu to write trait values in one step.";
    const string predicateDescription = "The action writes only to targets for which this is true. Leave it empty to write to every target. A target this can't be worked out for is skipped.";
    const string targetDescription = "The assignment, person, time slice or work item each row's writes go to.";
    const string valueDescription = "Worked out for each target when the action is used. Now() is the same moment for every target.";

    bool isCommitting;
    Tachyon.Client.Components.Controls.FormulaLabels? labels;
    /// <summary>
    /// Cached per action: the recognized predicate and writes, and whether the action came from
    /// action text.
    /// </summary>
    readonly Dictionary<IActionsEditorAction, (IFormulaNode? Predicate, IReadOnlyList<(Guid TraitId, bool IsLiteral, IFormulaNode Value)>? Writes, bool IsActionText)> recognitions = [];

    /// <summary>
    /// OK needs both an idle dialog and the editor's own permission to commit.
    /// </summary>
    bool CanCommit => isCommitting is false && Editor!.CommitCommand!.CanExecute(null);

    [Parameter]
    public IClientSession? ClientSession { get; set; }

    [Parameter]
    public IActionsEditor? Editor { get; set; }

    [CascadingParameter]
    IMudDialogInstance? MudDialog { get; set; }

    async Task HandleAddOnClickAsync()
    {
        var editor = Editor!;
        var result = await ActionPatternForm.OpenDialogAsync(DialogService, ClientSession!);
        // A cancelled form, or one returning no pattern, adds nothing.
        if (result?.Pattern is null)
            return;
        // The new action's hotkey comes from its position, so with three actions already present
        // it gets the hotkey for index 3.
        await editor.AddActionAsync(result.Name, result.Pattern, ActionHotkeys.FromIndex(editor.Actions.Count));
    }

    async Task HandleAddWriteOnClickAsync(IActionsEditorAction action, Guid traitId)
    {
        await action.AddWriteAsync(traitId);
    }

    async Task HandleChangeAnswersOnClickAsync(IActionsEditorAction action)
    {
        var result = await ActionPatternForm.OpenDialogAsync(DialogService, ClientSession!, BuildPattern());
        if (result?.Pattern is not null)
            await action.SetPatternAsync(result.Pattern);

        ActionPattern BuildPattern()
        {
            var predicate = action.Predicate?.Root is { } p ? Format.Structured(p) : null;
            var writes = action.Writes.AsEnumerable<ITachyonEditor>()
                .OfType<IActionsEditorWrite>()
                .Select(write => new
                {
                    write.TraitId,
                    Node = write.Value ?? new TraitRefFormulaNode(write.TraitId),
                    write.IsValueLiteral,
                })
                .Select(entry => new PatternWriteExpression()
                    .WithTraitId(entry.TraitId)
                    .WithIsLiteral(entry.IsValueLiteral)
                    .WithValue(Format.Structured(entry.Node)))
                .ToImmutableList();
            return new ActionPattern().WithWrites(writes).WithPredicate(predicate);
        }
    }

    async Task HandleOkOnClickAsync()
    {
        var editor = Editor!;
        isCommitting = true;
        // Rendering now shows OK as disabled before the commit starts rather than after it
        // returns.
        StateHasChanged();
        bool result;
        try
        {
            // The commit runs off the render thread; isCommitting keeps OK disabled until it
            // finishes, and the finally block clears it even when the commit throws.
            result = await Task.Run(() => editor.CommitAsync());
        }
        finally
        {
            isCommitting = false;
        }
        // The dialog closes only on a successful commit, so a failed one leaves the user's edits
        // open for correction.
        if (result)
            await MudDialog!.CloseAsync();
    }

    async Task HandleSaveAsPatternOnClickAsync(IActionsEditorAction action)
    {
        var pattern = PatternOf(action);
        var result = await ActionPatternForm.OpenDialogAsync(DialogService, ClientSession!, pattern);
        if (result?.Pattern is null)
            return;
        await Task.Run(() => ClientSession!.SaveActionPatternAsync(result.Name, result.Pattern));
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var formulaLabels = await ClientSession!.GetActivetyFormulaLabelsAsync();
        // Labels and the displayed actions are set on the framework's dispatcher, then one render
        // shows them together.
        await BlazorFramework.InvokeAsync(async () =>
        {
            labels = formulaLabels;
            foreach (var action in Editor!.Actions)
                await DisplayActionAsync(action);
            StateHasChanged();
        });
    }
}
