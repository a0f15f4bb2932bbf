using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Immutable;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Presets.Traits;
using Tachyon.Services;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Assigns a subject to the open time span of a timeframe, and renders that subject's details in an autocomplete that picks from the timeframe subjects
/// grouped by kind, with the current subject included to mark it selected even when it has left the grouped list.
/// </summary>
public partial class FillGapsDialog : ReactiveComponentBase
{
    private const int pickerLimit = 50;
    private static readonly IEntityScope workItemScope =
        IEntityScopeProvider.Create("Private.Home.Work");
    private bool isCommitting;
    private bool isCreatingWorkItem;
    private bool isEditingDetails;
    private IGapFiller? openedFiller;
    private MudAutocomplete<TimeframeSubject> picker = null!;
    private TimeframeSubjectCatalog? subjects;

    private bool CanCommit =>
        openedFiller is { CanCommit: true };

    [Parameter]
    public required IClientSession ClientSession { get; set; }

    [Parameter]
    public required IGapFiller Filler { get; set; }

    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// Picking a subject with a trait other than Vsg opens its details editor once per dialog, then
    /// records it as the chosen subject.
    /// </summary>
    private async Task ChooseAsync(TimeframeSubject subject)
    {
        // isEditingDetails stops later picks from reopening the editor.
        if (!isEditingDetails && subject.Subject.Trait is not (null or Vsg))
        {
            isEditingDetails = true;
            var editor = new SubjectEntityEditor(Filler.BeginAddParameterizedItem(Workitem.Id), ClientSession.ModelRepository, subject.Subject.Trait);
            await DialogService.ShowEntityEditorAsync(editor);
        }
        openedFiller!.ChosenSubject = subject.Subject.Trait;
    }

    private async Task HandleDetailsOnClickAsync()
    {
        // Details can be edited only for a chosen subject that is not Vsg.
        if (openedFiller!.ChosenSubject is not null and not Vsg)
        {
            isEditingDetails = true;
            var editor = new EntityEditor(ClientSession.ModelRepository, openedFiller.ChosenSubject);
            if (await DialogService.ShowEntityEditorAsync(editor) == false)
                return;
        }
    }

    private async Task HandleNewWorkItemOnClickAsync()
    {
        isCreatingWorkItem = true;
        try
        {
            // The editor is assumed non-null and its commit to yield exactly one work item; Single
            // throws otherwise.
            var editor = (await DialogService.ShowEntityEditorAsync(ClientSession.ModelRepository, workItemScope, typeof(Worktrack)))!;
            var workItem = (await editor.CommitAsync()).Single();
            // Setting the picker value shows the new work item, marked not logged, as selected.
            picker.Value = new TimeframeSubject(workItem, isLogged: false);
            openedFiller!.ChosenSubject = workItem;
        }
        finally
        {
            isCreatingWorkItem = false;
        }
    }

    private async Task HandleOkOnClickAsync()
    {
        isCommitting = true;
        try
        {
            MudDialog!.Close(await openedFiller!.CommitAsync());
        }
        finally
        {
            isCommitting = false;
        }
    }

    private async Task HandlePickerValueChangedAsync(TimeframeSubject subject) =>
        await ChooseAsync(subject);

    private Task HandleSubjectOnClickAsync(TimeframeSubject subject) =>
        ChooseAsync(subject);

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Loads the work item scope once, after the first render, so new work items can be
            // created in it.
            await ClientSession.EnsureScopeLoadedAsync(workItemScope);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    private Task<IEnumerable<TimeframeSubject>> SearchSubjectsAsync(string? text, CancellationToken cancellationToken) =>
        Task.FromResult<IEnumerable<TimeframeSubject>>(subjects?.Search(text, pickerLimit + 1) ?? []);

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IBlazorFramework BlazorFramework { get; set; } = null!;
}
