using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Immutable;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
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
        new BuiltInEntityScope(BuiltInType.WorkItem);
    private bool isCommitting;
    private bool isCreatingWorkItem;
    private bool isEditingDetails;
    private IGapFiller? openedFiller;
    private MudAutocomplete<TimeframeSubject> picker = null!;
    private TimeframeSubjectCatalog? subjects;

    private bool CanCommit =>
        openedFiller is { SubjectId: not null, IsCommitted: false } && !isCommitting;

    [Parameter]
    public required IClientSession ClientSession { get; set; }

    [Parameter]
    public required IGapFiller Filler { get; set; }

    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// Records the picked subject as the one the gaps are filled with.
    /// </summary>
    private Task ChooseAsync(TimeframeSubject subject)
    {
        openedFiller!.SetSubject(subject.Scope, subject.Id);
        return Task.CompletedTask;
    }

    private async Task HandleDetailsOnClickAsync()
    {
        // Details (the new time's trait values) can be edited only once a subject is chosen.
        if (openedFiller!.SubjectId is not null)
        {
            isEditingDetails = true;
            if (await DialogService.ShowTimeSliceDetailsDialogAsync(BlazorFramework, openedFiller) == false)
                return;
        }
    }

    private async Task HandleNewWorkItemOnClickAsync()
    {
        isCreatingWorkItem = true;
        try
        {
            // Nothing is chosen when the entity editor is canceled.
            if (await DialogService.ShowCreateEntityDialogAsync(BlazorFramework, ClientSession, workItemScope) is not [var workItem])
                return;
            // Setting the picker value shows the new work item as selected.
            picker.Value = new TimeframeSubject { Id = workItem };
            openedFiller!.SetSubject(workItemScope, workItem);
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
            // Adopts the filler and loads its subjects once, after the first render.
            openedFiller = Filler;
            subjects = await TimeframeSubjectCatalog.CreateAsync(Filler);
            Watch(Filler, out _);
            StateHasChanged();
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
