/*
 * Declares the parameters of a caution dialog: caption, text and a close-button label defaulting
 * to "OK", plus the cascaded MudBlazor dialog instance.
 */
using Microsoft.AspNetCore.Components;

namespace Tachyon.Client.Components.Dialogs;

public partial class CautionDialog : ComponentBase
{
    [Parameter] public string Caption { get; set; } = default!;
    [CascadingParameter] MudBlazor.IMudDialogInstance? MudDialog { get; set; }
    [Parameter] public string Text { get; set; } = default!;
    [Parameter] public string CloseButtonText { get; set; } = "OK";
}
