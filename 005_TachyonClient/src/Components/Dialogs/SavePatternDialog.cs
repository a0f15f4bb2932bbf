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
public class SavePatternDialog : ReactiveComponentBase
{
    bool isSaving;

    /// <summary>The action pattern draft to save in place of the formula pattern draft.</summary>
    [Parameter]
    public IActionPatternDraft? ActionDraft { get; set; }

    /// <summary>
    /// Saving requires a draft and, when an action draft is present, a non-empty action pattern
    /// name, and every question must have non-empty expression text.
    /// </summary>
    bool CanSave =>
        !isSaving &&
        Draft is not null &&
        (ActionDraft is null || NotEmpty(ActionDraft.Pattern.Name)) &&
        Questions.All(q => NotEmpty(q.Expression.Text));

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
    /// Flattens every question in the draft: the main expression, the applicability filters, five
    /// questions per case item, and one per dependency group. For example, two items and one
    /// dependency group give at least 1 + 10 + 1 questions. It is rebuilt on each read and needs
    /// Draft to be non-null.
    /// </summary>
    IReadOnlyList<IFormulaPatternDraftQuestion> Questions =>
    [
        Draft!.Expression,
        ..Draft!.InputApplicabilityFilter,
        ..Draft.CaseGroups.SelectMany(g => g.Cases)
                          .SelectMany(c => c.Items)
                          .SelectMany(i => new[] { i.CompletenessWhen, i.DurationDays }
                                                    .Concat(i.StartAfter).Concat(i.FinishBefore).Concat(i.ScheduleDirectionWhen)),
        ..Draft.DependencyGroups.Select(g => g.DependencyExists)
    ];

    async Task HandleSaveOnClickAsync()
    {
        isSaving = true;
        try
        {
            var clientSession = ClientSession!;
            // The dialog closes with true only if the waiting task reports true; otherwise it
            // stays open.
            if (await DialogService.ShowWaitingForTaskToCompleteAsync("Saving Pattern",
                                                                      ActionDraft is not null ? "Your action pattern and formula pattern are being saved..." : "Your formula pattern is being saved...",
                                                                      async () =>
                                                                      {
                                                                          // The formula pattern is committed and saved before
                                                                          // the action pattern, so an action-pattern failure
                                                                          // still leaves the formula pattern saved.
                                                                          var pattern = await Draft!.CommitAsync(Labels!.Unit);
                                                                          await clientSession.SaveFormulaPatternAsync(pattern);
                                                                          if (ActionDraft is { } actionDraft)
                                                                          {
                                                                              var actionPattern = await actionDraft.SaveAsync();
                                                                              await clientSession.SaveActionPatternAsync(actionPattern);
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
