// The parts of TimingFormulasDialog that the formula pattern dialogs bring, not yet in the build (see README).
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
        var columnPatternResult = await ColumnPatternDialog.ShowAsync(DialogService, patternBuilder: TimingFormulaPatternEditor.CreateIntentBuilder(formula.Pattern!));
        if (!columnPatternResult.WasSuccessful)
            return;
        await formula.AnswerPatternAsync(columnPatternResult.PatternBuilder);
    }

    /// <summary>
    /// Saving a pattern takes two steps, a column pattern and then its metadata, and cancelling
    /// either step ends without dispatching.
    /// </summary>
    async Task HandleSaveAsPatternOnClickAsync(ITimingFormulasEditorFormula formula)
    {
        var columnPatternResult = await ColumnPatternDialog.ShowAsync(DialogService, patternBuilder: TimingFormulaPatternEditor.CreateIntentBuilder(formula.Pattern!));
        if (!(columnPatternResult.WasSuccessful && columnPatternResult.PatternBuilder is var tokens))
            return;
        var dialogResult = await TimingFormulaPatternDialog.ShowAsync(DialogService, default, tokens);
        if (!dialogResult.WasSuccessful)
            return;
        if (dialogResult is not { Result: { Id: var id, Label: var label, HexColor: var hexColor } metadata })
            return;
        // Each save creates a new entity and a new attachment, so saving twice makes two patterns.
        var entityId = Guid.NewGuid();
        var attachmentId = Guid.NewGuid();
        await ClientSession!.DispatchAsync(new CreateTimingFormulaPatternPropose(entityId, attachmentId, metadata.Label!, hexColor, null, formula.Pattern!, null));
    }

    protected override async Task OnInitializedAsync()
    {
        // The labels are built from every tracked timing formula pattern in the session context.
        labels = new([.. ClientSession!.Context.TimingFormulaPatterns.ReferenceWhere(Any.Of<TimingFormulaPattern>()).EnableTracking()])
        {
            // Questions are answered only when their timestamp expression asserts some bitemporal
            // kind.
            IsResponderEnabled = question => ((IFormulaNode<IFormulaIntent<BitemporalTimestampExpression>>)question.Node).Intent.Expression.Assertion != BitemporalAssertion.NotBitemporal,
        };
        await base.OnInitializedAsync();
    }
}
