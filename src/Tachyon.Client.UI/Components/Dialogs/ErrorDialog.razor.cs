using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Services;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Dialog showing a caption above a scrollable, selectable (monospaced) block of error text, with a control that copies that text to the clipboard.
/// </summary>
public partial class ErrorDialog : ComponentBase
{
    private bool isCopied;

    /// <summary>The dialog caption.</summary>
    [Parameter] public string? Caption { get; set; }

    [Inject]
    private IAppClipboard Clipboard { get; set; } = null!;

    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>The error text.</summary>
    [Parameter] public string? Text { get; set; }

    /// <summary>
    /// Copies the text and briefly shows the copied state.
    /// </summary>
    private async Task HandleCopyOnClickAsync()
    {
        await Clipboard.SetTextAsync(Text ?? "");
        isCopied = true;
        // The copied state stays visible for 1750 ms before reverting.
        await Task.Delay(1750);
        isCopied = false;
    }
}
