using Microsoft.AspNetCore.Components;
using OneOf;
using MudBlazor;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>Dialog providing informative message to user.</summary>
public partial class InfoDialog :
    ComponentBase
{
    /// <summary>The title of the dialog.</summary>
    [Parameter]
    public string? Caption { get; set; }

    /// <summary>
    /// Supplied by MudBlazor to the content of an open dialog; used to close it.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>The text of the message.</summary>
    [Parameter]
    public string Text { get; set; } = default!;
}
