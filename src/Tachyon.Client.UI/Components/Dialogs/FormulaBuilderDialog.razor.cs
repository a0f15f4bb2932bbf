using Microsoft.AspNetCore.Components;
using MudBlazor;
using Epiforge.Extensions.Blazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>Dialog for building a formula with a <see cref="IFormulaBuilder"/>, optionally by typing its text.</summary>
public partial class FormulaBuilderDialog : ReactiveComponentBase
{
    /// <summary>
    /// Static, so the choice between typing and list building is shared by every instance of this
    /// dialog for the lifetime of the app.
    /// </summary>
    private static bool prefersTyping;

    /// <summary>
    /// Whether this instance currently shows the typed text entry instead of the builder.
    /// </summary>
    private bool isTyping;
    /// <summary>
    /// Latest parse of the typed text; null until text has been parsed.
    /// </summary>
    private FormulaTextParse? typedParse;
    private string? typedText;

    /// <summary>The formula builder to edit.</summary>
    [Parameter]
    public IFormulaBuilder Builder { get; set; } = default!;

    /// <summary>Optional caption of the dialog.</summary>
    [Parameter]
    public string? Caption { get; set; }

    /// <summary>Optional description of the dialog.</summary>
    [Parameter]
    public string? Description { get; set; }

    /// <summary>Formula labels used by the dialog.</summary>
    [Parameter]
    public FormulaLabels Labels { get; set; } = default!;

    /// <summary>
    /// Supplied by MudBlazor to the content of an open dialog; used to close or cancel it.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>Optional formula text that may be typed in the dialog.</summary>
    [Parameter]
    public IFormulaText? Text { get; set; }
}
