using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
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
public partial class MergeTimeDialog : ReactiveComponentBase
{
    bool isCommitting;

    bool isEditingDetails;

    /// <summary>
    /// Committing is allowed only once the merge has loaded and is not yet committed, and never
    /// while a commit is already in progress.
    /// </summary>
    bool CanCommit =>
        !isCommitting
     && Merger.Initialization.IsCompletedSuccessfully
     && !Merger.IsCommitted;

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
    /// Opens the details dialog for the merged result's trait values, and commits only when it
    /// returns true.
    /// </summary>
    async Task HandleDetailsOnClickAsync()
    {
        if (await DialogService.ShowTimeSliceDetailsDialogAsync(BlazorFramework, Merger))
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
            await DialogService.ShowBusyDialogAsync("Merging Time...",
                                                    "Your Time Merge is being committed and this process may take some time to complete depending on the size of your Merge.",
                                                    async () => { await merger.CommitAsync(null); return true; });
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
        await Merger.Initialization;
    }
}
