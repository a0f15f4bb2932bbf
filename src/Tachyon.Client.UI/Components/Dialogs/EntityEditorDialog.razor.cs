using System.Collections.Immutable;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Extensions;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Services.Editors;
using Microsoft.JSInterop;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Modal dialog hosting an <see cref="IEntityEditor"/>: renders its attributes as fields and its dated traits as entries, and continues to a next entity
/// when the editor creates continuously.
/// </summary>
public partial class EntityEditorDialog : ReactiveComponentBase
{
    private IEntityEditor? currentEditor;
    private ElementReference fieldsContainer;
    private Guid? focusRequestedTraitId;
    private MudForm form = null!;
    private string? icon;
    private bool isCommitting;
    private bool isCreatingContinuously;
    private bool isFieldFocusPending;
    private bool isFormValid;
    private IEntityEditor? ownedEditor;
    private IEntityEditor? parameterizedEditor;

    /// <summary>
    /// Whether this dialog can commit, which is whenever its editor is committable and validating.
    /// </summary>
    private bool CanCommit =>
        IsCommittable && isFormValid;

    /// <summary>
    /// The caption of the dialog.
    /// </summary>
    [Parameter]
    public string? Caption { get; set; }

    /// <summary>
    /// The editor whose fields and entries the dialog presents, or <c>null</c> when it presents none.
    /// </summary>
    [Parameter]
    public IEntityEditor? Editor { get; set; }

    /// <summary>
    /// Whether the editor of this dialog is committable.
    /// </summary>
    private bool IsCommittable =>
        currentEditor is { IsValid: true };

    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// The delegate that starts creating the next entity when the editor creates continuously, or <c>null</c> if it does not.
    /// </summary>
    [Parameter]
    public Func<ValueTask<IEntityEditor>>? StartCreatingNextAsync { get; set; }

    /// <summary>
    /// Commits any pending field before a continuous create, otherwise begins a new parameterized
    /// field on the owned editor when one exists, else on the dialog's editor, and requests focus
    /// for it.
    /// </summary>
    private async Task HandleAddFieldOnClickAsync()
    {
        // When a parameterized field is open its items belong to the owned editor, so that editor
        // becomes the container.
        var container = currentEditor ?? Editor!;
        var traitIds = await DialogService.ShowCreateTraitDialogAsync(BlazorFramework, container);
        if (traitIds.Count > 0)
        {
            focusRequestedTraitId = traitIds[0];
            FocusField();
        }
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Closes with the commit result, or in continuous creation commits and moves on to the next
    /// entity while the dialog stays open.
    /// </summary>
    private async Task HandleOkOnClickAsync()
    {
        isCommitting = true;
        try
        {
            var container = ownedEditor ?? Editor!;
            if (isCreatingContinuously && StartCreatingNextAsync is not null)
            {
                // The entity is committed before the next one begins.
                createdEntityIds.AddRange(await container.CommitAsync());
                container = await StartCreatingNextAsync();
            }
            else
            {
                // The dialog result is whatever the editor's commit returns.
                MudDialog!.Close(createdEntityIds.Concat(await container.CommitAsync()).ToList());
                return;
            }
            // The next entity's editor becomes owned and current, and the field state and icon are
            // cleared for it.
            ownedEditor = container;
            parameterizedEditor = null;
            currentEditor = container;
            icon = null;
            await InvokeAsync(StateHasChanged);
        }
        finally
        {
            // Reset in finally so a failed commit leaves the commit control usable again.
            isCommitting = false;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus is deferred to after render because the new field exists only once it has been
        // rendered.
        if (isFieldFocusPending)
        {
            // Cleared before the await so a render during focusing does not focus again.
            isFieldFocusPending = false;
            await JSRuntime.InvokeVoidAsync("tachyon.sharedRuntime.focusElement", fieldsContainer);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// The entities created so far while creating continuously.
    /// </summary>
    private readonly List<Guid> createdEntityIds = [];

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    /// <summary>
    /// The dialog shows its editor's fields, and renders again as they change.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (currentEditor is null && Editor is not null)
        {
            currentEditor = Editor;
            FocusField();
        }
        Watch(currentEditor, out currentEditor);
    }

    private void FocusField() =>
        isFieldFocusPending = true;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IBlazorFramework BlazorFramework { get; set; } = null!;
}
