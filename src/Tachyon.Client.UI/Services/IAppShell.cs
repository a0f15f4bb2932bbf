/*
 * Host-app facilities: phone and dark-scheme flags, version, opening links, clipboard, window
 * title, quitting and showing the UI.
 */
namespace Tachyon.Client.Services;

public interface IAppShell
{
    bool IsPhone { get; }

    bool PrefersDarkColorScheme { get; }

    Version Version { get; }

    Task<bool> OpenUrlAsync(Uri url);

    void Quit();

    Task SetClipboardTextAsync(string text);

    void SetTitle(string title);

    Task ShowUiAsync();
}
