using Microsoft.JSInterop;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// The browser's clipboard (loopback is a secure context; reading asks the person's permission).
/// </summary>
sealed class BrowserClipboard(IJSRuntime jsRuntime) : IAppClipboard
{
    public async Task<string?> GetTextAsync() => await jsRuntime.InvokeAsync<string?>("navigator.clipboard.readText");

    public Task SetTextAsync(string text) => jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text).AsTask();
}
