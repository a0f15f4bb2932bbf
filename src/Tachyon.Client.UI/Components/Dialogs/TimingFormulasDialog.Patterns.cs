// The parts of TimingFormulasDialog that the formula pattern dialogs bring.
using Tachyon.Client.Components.Controls;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

public partial class TimingFormulasDialog
{
    FormulaLabels? labels;

    /// <summary>
    /// When the pattern dialog is cancelled, the formula's answers stay as they were.
    /// </summary>
    async Task HandleChangeAnswersOnClickAsync(ITimingFormulasEditorFormula formula)
    {
        var columnPatternResult = await DialogService!.ShowColumnPatternDialogAsync(BlazorFramework!, ClientSession!, Editor!.Patterns, Editor.StartApplyingPattern, "Timing Formula", formula.Recognize()!, labels!);
        if (columnPatternResult.Application is not { } application)
            return;
        formula.Apply(application);
    }

    /// <summary>
    /// Saving a pattern names the formula's draft in the save pattern dialog, which saves it.
    /// </summary>
    async Task HandleSaveAsPatternOnClickAsync(ITimingFormulasEditorFormula formula) =>
        await DialogService!.ShowSavePatternDialogAsync(BlazorFramework!, ClientSession!, Editor!.StartDraftingPattern(formula), labels!);

    protected override async Task OnInitializedAsync()
    {
        // The labels name the traits the patterns' answers choose from.
        labels = new(ClientSession!);
        await labels.InitializeAsync();
        await base.OnInitializedAsync();
    }
}
