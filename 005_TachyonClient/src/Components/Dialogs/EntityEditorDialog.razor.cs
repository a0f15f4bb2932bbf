using System.Collections.Immutable;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Extensions;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Presets.Traits;
using Tachyon.Services.Editors;
using Vsg = Tachyon.Presets.Traits.Vsg;
using Workitem = Tachyon.Presets.Traits.Workitem;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Modal dialog hosting an <see cref="IEntityEditor"/>: renders its attributes as fields and its dated traits as entries, and continues to a next entity
/// when the editor creates continuously.
/// </summary>
public partial class EntityEditorDialog : ReactiveComponentBase
{
    private IEntityEditor? currentEditor;
    private readonly EntryValueBinderCache entryValueBinders = new();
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
        Editor is { CanCommit: true };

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
        var container = parameterizedEditor is not null ? ownedEditor! : Editor!;
        if (isCreatingContinuously && StartCreatingNextAsync is not null)
        {
            // The parameterized editor is committed before its owner so the owner's commit
            // includes the new field.
            await parameterizedEditor!.CommitAsync();
            await ownedEditor!.CommitAsync();
            parameterizedEditor = null;
            currentEditor = container;
        }
        else
        {
            var editor = container.BeginAddParameterizedItem(GetFieldKindId);
            parameterizedEditor = editor;
            currentEditor = editor;
            icon = editor.Icon;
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
            var container = parameterizedEditor is not null ? ownedEditor! : Editor!;
            if (isCreatingContinuously && StartCreatingNextAsync is not null)
            {
                await parameterizedEditor!.CommitAsync();
                // Both commits are started before either is awaited; only the original editor's
                // commit is awaited before the next entity begins.
                var originalEditCommittedTask = Editor!.CommitAsync();
                var newEditCommittedTask = container.CommitAsync();
                await originalEditCommittedTask;
                container = await StartCreatingNextAsync();
            }
            else
            {
                // The dialog result is whatever the editor's commit returns.
                MudDialog!.Close(await Editor!.CommitAsync());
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
            await BlazorFramework.FocusFirstFocusableChildAsync(fieldsContainer);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IBlazorFramework BlazorFramework { get; set; } = null!;
}
