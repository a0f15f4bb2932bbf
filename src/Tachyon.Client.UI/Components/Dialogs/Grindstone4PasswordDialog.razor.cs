using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using MudBlazor;
using Epiforge.Extensions.Blazor;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>Dialog for supplying the password to read a protected Grindstone 4 file.</summary>
public partial class Grindstone4PasswordDialog : ReactiveComponentBase
{
    /// <summary>
    /// Assigned by the component reference once rendered; default until then.
    /// </summary>
    private MudForm form = default!;
    /// <summary>
    /// Tracks whether the user has edited the password.
    /// </summary>
    private bool isEdited;
    private bool isValid;
    private string? password;

    /// <summary>
    /// Name of the file whose password is asked for.
    /// </summary>
    [Parameter]
    public string? FileName { get; set; }

    /// <summary>Indicates that the previously supplied password did not decrypt the file.</summary>
    [Parameter]
    public bool IsRetry { get; set; }

    /// <summary>
    /// Supplied by MudBlazor to the content of an open dialog; used to return the password or
    /// cancel.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;
}
