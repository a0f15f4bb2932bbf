using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// A short confirmation dialog with a title and a message.
/// </summary>
public partial class SuccessDialog : ComponentBase
{
    /// <summary>The title shown above the message.</summary>
    [Parameter] public string? Caption { get; set; }

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog and is null when the component is rendered
    /// outside one.
    /// </summary>
    [CascadingParameter] IMudDialogInstance? MudDialog { get; set; }

    /// <summary>The message shown in the body.</summary>
    [Parameter] public string? Text { get; set; }
}
