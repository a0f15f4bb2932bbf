/*
 * Serves the client's shell calls through MAUI Essentials and the current Application: device
 * idiom, theme, version, external browser, clipboard, quitting, window titles, and bringing the
 * main window forward. Every property reads live state each time, with nothing cached.
 */
using CommunityToolkit.Maui;
using IAppShell = Tachyon.Client.Services.IAppShell;

namespace Tachyon.Client;

/// <summary>
/// The MAUI implementation of <see cref="IAppShell"/>.
/// </summary>
internal sealed class MauiAppShell : IAppShell
{
    /// <inheritdoc/>
    public bool IsPhone => DeviceInfo.Idiom == DeviceIdiom.Phone;

    /// <inheritdoc/>
    public bool PrefersDarkColorScheme => Microsoft.Maui.Controls.Application.Current?.PlatformAppTheme == AppTheme.Dark;

    /// <inheritdoc/>
    public Version Version => AppInfo.Version;

    /// <inheritdoc/>
    public Task<bool> OpenUrlAsync(Uri url) =>
        Browser.OpenAsync(url, BrowserLaunchMode.External);

    /// <inheritdoc/>
    public void Quit() =>
        Microsoft.Maui.Controls.Application.Current?.Quit();

    /// <inheritdoc/>
    public Task SetClipboardTextAsync(string text) =>
        Clipboard.SetTextAsync(text);

    /// <inheritdoc/>
    public void SetTitle(string title)
    {
        // With no current Application the loop runs over an empty collection, so nothing happens;
        // otherwise every open window gets the same title.
        foreach (Window window in Microsoft.Maui.Controls.Application.Current?.Windows ?? [])
            window.Title = title;
    }

    /// <inheritdoc/>
    public async Task ShowUiAsync()
    {
        // A window with a fresh MainPage is opened only when none exist, so there is a first
        // window to activate below.
        if (Microsoft.Maui.Controls.Application.Current?.Windows.Count == 0)
            Microsoft.Maui.Controls.Application.Current.OpenWindow(new Window { Page = new MainPage() });
        Window window = Microsoft.Maui.Controls.Application.Current!.Windows[0];
        Tachyon.Client.Services.IAppLifecycleManager appLifecycleManager = MauiProgram.ServiceProvider!.GetRequiredService<Tachyon.Client.Services.IAppLifecycleManager>();
        if (appLifecycleManager is IMauiAppLifecycleManager mauiAppLifecycleManager)
            mauiAppLifecycleManager.WindowFirstShown(window, minimized: false);
        // A negative width becomes a wait of that many milliseconds before activation; a width of
        // -1 gives a 1 ms delay.
        if (window.Width < 0)
            await Task.Delay(TimeSpan.FromMilliseconds(Math.Abs(window.Width)));
        Microsoft.Maui.Controls.Application.Current.ActivateWindow(window);
    }
}
