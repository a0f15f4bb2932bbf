using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
public partial class TimingFormulasDialog : ReactiveComponentBase
{
    /// <summary>
    /// Every kind the enum defines, in enum order.
    /// </summary>
    static readonly IReadOnlyList<TimingFormulaKind> kinds = Enum.GetValues<TimingFormulaKind>();

    bool isCommitting;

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
    /// A new formula of a kind starts as a copy of that kind's default formula (empty, named for the kind, when there is
    /// none), to be renamed and made the default.
    /// </summary>
    Task HandleAddOnClickAsync(TimingFormulaKind kind)
    {
        var editor = Editor!;
        var defaultFormula = editor.Formulas.FirstOrDefault(formula => formula.Kind == kind && formula.IsDefault);
        editor.CreateFormula(kind, defaultFormula is null ? kind.ToString() : $"{defaultFormula.Name} (copy)", defaultFormula?.Formula.Value!);
        return Task.CompletedTask;
    }

    ReadOnlyObservableCollection<ITimingFormulasEditorFormula>? watchedFormulas;

    /// <summary>
    /// The dialog renders again as formulas are added or removed.
    /// </summary>
    protected override void OnParametersSet() =>
        Watch(Editor?.Formulas, out watchedFormulas);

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
}
