using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Pages;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// A dialog for editing an entity's <see cref="TimingFormula" /> collection.
/// </summary>
public class TimingFormulasDialog : ReactiveComponentBase
{
    /// <summary>
    /// Every kind the enum defines, in enum order.
    /// </summary>
    static readonly IReadOnlyList<TimingFormulaKind> kinds = (IReadOnlyList<TimingFormulaKind>)Enum.GetValues<TimingFormulaKind>();

    bool isCommitting;

    FormulaLabels? labels;

    /// <summary>
    /// Each formula maps to its recognized node and whether it matched a user pattern.
    /// </summary>
    readonly Dictionary<ITimingFormulasEditorFormula, (IFormulaNode Node, bool IsUserPattern)> recognitions = [];

    /// <summary>
    /// Gets a value whether the dialog can commit its changes.
    /// </summary>
    bool CanCommit => Editor is not null && !isCommitting;

    /// <summary>
    /// The current <see cref="IClientSession" />.
    /// </summary>
    [Parameter]
    public IClientSession? ClientSession { get; set; }

    /// <summary>
    /// The <see cref="TimingFormula" /> editor.
    /// </summary>
    [Parameter]
    public ITimingFormulasEditor? Editor { get; set; }

    /// <summary>
    /// The blazor framework.
    /// </summary>
    [Inject] IBlazorFramework? BlazorFramework { get; set; }

    /// <summary>
    /// A cascading parameter holding a reference to the dialog.
    /// </summary>
    [CascadingParameter] IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// The dialog service.
    /// </summary>
    [Inject] IDialogService? DialogService { get; set; }

    /// <summary>
    /// Vendor and Recurring kinds first ask for a column pattern and add it to a builder as a
    /// conditional or plain run; the formula dialog opens for every kind either way.
    /// </summary>
    async Task HandleAddOnClickAsync(TimingFormulaKind kind)
    {
        var (labels, editor) = (this.labels!, Editor!);
        if (kind is TimingFormulaKind.Vendor or TimingFormulaKind.Recurring)
        {
            var builder = FormulaBuilder.Create(labels.Root);
            var columnPatternResult = await ColumnPatternDialog.ShowAsync(DialogService, patternBuilder: TimingFormulaIntentBuilder.CreateWithAllSlotsBoundAndCommitted());
            if (columnPatternResult.WasSuccessful)
                if (kind is TimingFormulaKind.Vendor)
                    await builder.AddConditionalRunAsync(columnPatternResult.PatternBuilder, true);
                else if (kind is TimingFormulaKind.Recurring)
                    await builder.AddNonconditionalRunAsync(columnPatternResult.PatternBuilder);
        }
        var formulaResult = await TimingFormulaDialog.ShowAsync(DialogService, kind: kind);
        // The formula is added only when the dialog succeeds and returns a non-null formula.
        if (formulaResult is { WasSuccessful: true, Result: var formula and not null })
            await editor.AddFormulaAsync(kind, formula);
    }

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

    async Task HandleOkOnClickAsync()
    {
        isCommitting = true;
        try
        {
            var editor = Editor!;
            // The dialog closes only when the commit reports success; otherwise it stays open for
            // further edits.
            var committed = await BlazorFramework!.ExecuteWithWaitCursorAsync(() => editor.CommitAsync());
            if (committed)
                MudDialog?.Close(DialogResult.Ok(true));
        }
        finally
        {
            // Reset even if the commit throws, so CanCommit becomes true again.
            isCommitting = false;
        }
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
