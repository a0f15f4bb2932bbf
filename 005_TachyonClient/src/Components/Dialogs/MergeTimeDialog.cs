using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Client.Settings;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using static Tachyon.Data.EntityQueryModelHelpers;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// A dialog for reviewing and committing a time merge.
/// </summary>
public class MergeTimeDialog : ReactiveComponentBase
{
    static readonly IEntityScope assignmentScope = new IncludeScope(EntityScope.Timeline)
    {
        InclusiveLineageIncludes = new[] { nameof(Timeline) }
    };

    bool isCommitting;

    bool isEditingDetails;

	SelectionLabels labels;

    /// <summary>
    /// Committing is allowed only once the merge has loaded, has a non-empty name and is marked
    /// effective, and never while a commit is already in progress.
    /// </summary>
    bool CanCommit =>
        !isCommitting
     && Merger.State.LoadingStatus == LoadingStatus.Loaded
     && Merger.State.Merge is { } merge
     && NotEmpty(merge.Name)
     && merge.IsEffective;

    /// <summary>The session that owns the merge.</summary>
    [Parameter]
    public IClientSession ClientSession { get; set; } = default!;

    /// <summary>The merger driving the reconciliation.</summary>
	[Parameter]
    public IMergeEditor Merger { get; set; } = default!;

    [Inject]
    IDialogService DialogService { get; set; } = default!;

    [Inject]
    IBlazorFramework BlazorFramework { get; set; } = default!;

    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// Opens the details dialog with the current values and setters, and commits only when it
    /// returns true and at least one of the four values differs from the captured originals.
    /// </summary>
    async Task HandleDetailsOnClickAsync()
    {
        // The originals are captured before the dialog runs because its setters write straight
        // into the merge, so the values read afterwards may already be changed.
        var nameExists = Merger.State.Merge!.Name!;
        // A null IsCurrent is compared as false, so a merge that starts with null and is set to
        // false still counts as changed.
        var isCurrent = Merger.State.Merge.IsCurrent ?? false;
        var isEffective = Merger.State.Merge.IsEffective;
        var effectiveDate = Merger.State.Merge.EffectiveDate;

        if (await DialogService.ShowMergeTimeDetailsDialogAsync(
            name: (nameExists, v => Merger.State.Merge!.Name = v),
            isCurrent: (isCurrent, v => Merger.State.Merge!.IsCurrent = v),
            isEffective: (isEffective, v => Merger.State.Merge!.IsEffective = v),
            effectiveDate: (effectiveDate, v => Merger.State.Merge!.EffectiveDate = v)
            ) &&
            (nameExists != Merger.State.Merge!.Name ||
            isCurrent != Merger.State.Merge.IsCurrent ||
            isEffective != Merger.State.Merge.IsEffective ||
            effectiveDate != Merger.State.Merge.EffectiveDate))
        {
            // The flag is reset in finally so a failed commit does not leave the dialog stuck in
            // the editing state.
            isEditingDetails = true;
            try
            {
                await Merger.CommitAsync(null);
            }
            finally
            {
                isEditingDetails = false;
            }
        }
    }

    async Task HandleOkOnClickAsync()
    {
        // Repeats the CanCommit guard so a second click during a commit returns early instead of
        // starting another one.
        if (!CanCommit)
            return;
        isCommitting = true;
        try
        {
            // Captures the merger in a local so the task lambda uses the instance that was current
            // when the click happened.
            var merger = Merger;
            var landsAction = DialogService.ShowWaitingForTaskToComplete("Merging Time...",
                                                                         "Your Time Merge is being committed and this process may take some time to complete depending on the size of your Merge.",
                                                                         () => merger.CommitAsync(null));
            await landsAction.WaitingForTask;
            // The dialog closes with true only after the waiting task finishes; if the task
            // throws, the dialog stays open and the finally block still clears the flag.
            MudDialog.Close(DialogResult.Ok(true));
        }
        finally
        {
            isCommitting = false;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The branch is loaded only when the merge has a branch id; otherwise BranchRequest is
        // left unchanged.
        if (Merger.State.BranchId is not null)
            Merger.State.BranchRequest = await ClientSession.Query<Branch>()
                                                            .WithId(Merger.State.BranchId)
                                                            .WithScope(assignmentScope)
                                                            .RequestAsync();
        // The component may be disposed while the branch query is awaited, so it stops here before
        // setting up any watching.
        if (this.IsDisposed)
            return;
        this.Watch(labels, out labels);
    }
}
