using MudBlazor;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using static Tachyon.Data.EntityQueryModelHelpers;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// A dialog for creating a new Workspace or Project. Prompts for a name only.
/// </summary>
public partial class NewFolioDialog : ReactiveComponentBase
{
    static readonly HashSet<string> workspaceExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".uwx", ".twx"
    };

    MudForm form = default!;

    bool isValid;

    string name = "";

    /// <summary>The name to pre-fill into the name field.</summary>
    [Parameter]
    public string? InitialName { get; set; }

    /// <summary>Whether to create a project or a workspace.</summary>
    [Parameter]
    public NewFolioPurpose Purpose { get; set; }

    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// Validates the form first and closes only on success, so an invalid name keeps the dialog
    /// open.
    /// </summary>
    async Task HandleSubmitAsync()
    {
        await form.Validate();
        if (!form.IsValid)
            return;
        // Returns the trimmed name together with the purpose, so surrounding whitespace never
        // reaches the caller.
        MudDialog.Close(DialogResult.Ok(Trim(name)));
    }
}
