using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Services.Formulas;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using static Tachyon.Data.EntityQueryModelHelpers;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Dialog for confirming formula pattern details before it is saved.
/// </summary>
public partial class SavePatternDialog : ReactiveComponentBase
{
    bool isSaving;

    /// <summary>The action pattern draft to save in place of the formula pattern draft.</summary>
    [Parameter]
    public IActionPatternDraft? ActionDraft { get; set; }

    /// <summary>
    /// Saving requires a complete draft with a non-empty pattern name, and every question asked
    /// must have non-empty text.
    /// </summary>
    bool CanSave =>
        !isSaving &&
        (Draft?.IsComplete ?? ActionDraft?.IsComplete ?? false) &&
        NotEmpty(Draft?.Name ?? ActionDraft?.Name) &&
        Questions.All(q => !q.IsAsked || NotEmpty(q.Question));

    /// <summary>The client session to use.</summary>
    [Parameter]
    public IClientSession? ClientSession { get; set; }

    /// <summary>The formula pattern draft being saved.</summary>
    [Parameter]
    public IFormulaPatternDraft? Draft { get; set; }

    /// <summary>Labels for the formula.</summary>
    [Parameter]
    public FormulaLabels? Labels { get; set; }

    [Inject]
    IDialogService DialogService { get; set; } = default!;

    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// The questions of the draft being saved, one for each value of the formula that a person
    /// applying the pattern may be asked for.
    /// </summary>
    IReadOnlyList<IFormulaPatternDraftQuestion> Questions => Draft?.Questions ?? ActionDraft?.Questions ?? [];

    async Task HandleSaveOnClickAsync()
    {
        isSaving = true;
        try
        {
            var clientSession = ClientSession!;
            // The dialog closes with true only if the waiting task reports true; otherwise it
            // stays open.
            if (await DialogService.ShowBusyDialogAsync("Saving Pattern",
                                                                      ActionDraft is not null ? "Your action pattern and formula pattern are being saved..." : "Your formula pattern is being saved...",
                                                                      async () =>
                                                                      {
                                                                          // The formula pattern is committed and saved before
                                                                          // the action pattern, so an action-pattern failure
                                                                          // still leaves the formula pattern saved.
                                                                          if (Draft?.Build() is { } pattern)
                                                                              await clientSession.SaveFormulaPatternAsync(pattern);
                                                                          if (ActionDraft is { } actionDraft)
                                                                          {
                                                                              await clientSession.SaveActionPatternAsync(actionDraft.Build());
                                                                          }
                                                                          return true;
                                                                      }))
                MudDialog.Close(DialogResult.Ok(true));
        }
        finally
        {
            isSaving = false;
        }
    }
}
