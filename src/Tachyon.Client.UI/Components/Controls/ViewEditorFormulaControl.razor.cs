/*
 * Edits a view editor's formula: the Edit click starts a builder and a typing session from
 * Formula, passes both to the formula builder dialog, and writes a confirmed, changed result back
 * to Formula.Value after clearing the cached display state.
 */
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

public partial class ViewEditorFormulaControl : ReactiveComponentBase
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
        // Formula is copied into a local so the same instance is compared and assigned after the
        // awaited dialog, even if the parameter changes meanwhile.
        var formula = Formula;
        // The builder is kept in a local because its Formula property, read once the dialog
        // closes, holds the edited result.
        var builder = formula.StartBuilding();
        var result = await DialogService.ShowFormulaBuilderDialogAsync(BlazorFramework, builder, formula.StartTyping(Labels), Caption, Description, Labels);
        // A confirmed dialog that leaves the formula unchanged is treated like cancel, so the display
        // is not rebuilt.
        if (result && builder.Formula is { } built && !Equals(built, formula.Value))
        {
            // The cached builder, value and formula are cleared so the display is rebuilt from the
            // new formula.
            displayBuilder = null!;
            displayedValue = null;
            displayedFormula = null;
            formula.Value = built;
        }
    }

    [Inject]
    IDialogService DialogService { get; set; }

    [Inject]
    IBlazorFramework BlazorFramework { get; set; }
}
