using Microsoft.JSInterop;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// The app's window is a browser tab: links open in a new tab, the title is the tab's, and quitting stops the host.
/// </summary>
sealed class BrowserAppShell(IJSRuntime jsRuntime, IHostApplicationLifetime lifetime) : IAppShell
{
    public bool IsPhone => false;

    public bool PrefersDarkColorScheme => false;

    public Version Version => typeof(Tachyon.Client.ClientContainerConfiguration).Assembly.GetName().Version ?? new(1, 0);

    public async Task<bool> OpenUrlAsync(Uri url)
    {
        await jsRuntime.InvokeVoidAsync("open", url.ToString(), "_blank", "noopener");
        return true;
    }

    public void Quit() => lifetime.StopApplication();

    public Task SetClipboardTextAsync(string text) => jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text).AsTask();

    public void SetTitle(string title) => jsRuntime.InvokeVoidAsync("tachyonHost.setTitle", title);

    public Task ShowUiAsync() => Task.CompletedTask;
}
