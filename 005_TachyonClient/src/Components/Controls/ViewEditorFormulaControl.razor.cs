using System;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public class ViewEditorFormulaControl : ReactiveComponentBase
{
    IFormulaBuilder displayBuilder;
    IFormulaNode displayedValue;
    IEditorFormula displayedFormula;

    [Parameter]
    public bool CanUndo { get; set; }

    [Parameter]
    public string Caption { get; set; }

    [Parameter]
    public string Description { get; set; }

    [Parameter]
    public IEditorFormula Formula { get; set; }

    [Parameter]
    public string Label { get; set; }

    [Parameter]
    public FormulaLabels Labels { get; set; }

    [Parameter]
    public Margin Margin { get; set; }

    [Parameter]
    public string RequiredError { get; set; }

    [Parameter]
    public bool ShowsDescription { get; set; }

    async Task HandleEditOnClickAsync()
    {
        var formula = Formula;
        var builder = await formula.NewBuilderAsync();
        var result = await DialogService.ShowFormulaBuilderViewAsync(builder, caption: Caption, description: Description);
        // A confirmed dialog that leaves the RPN unchanged is treated like cancel, so the display
        // is not rebuilt.
        if (result == ConfirmOrCancelResult.Confirm && builder.Formula?.Rpn != formula?.Rpn)
        {
            // The cached builder, value and formula are cleared so the display is rebuilt from the
            // new formula.
            displayBuilder = null!;
            displayedValue = null;
            displayedFormula = null;
            Formula = builder.Formula;
        }
    }

    [Inject]
    IDialogService DialogService { get; set; }

    [Inject]
    IBlazorFramework BlazorFramework { get; set; }
}
