using IAppClipboard = Tachyon.Client.Services.IAppClipboard;

namespace Tachyon.Client;

/// <summary>
/// The MAUI implementation of <see cref="IAppClipboard"/>.
/// </summary>
internal sealed class MauiAppClipboard : IAppClipboard
{
    private IClipboard clipboard = Clipboard.Default;

    /// <inheritdoc/>
    public Task<string?> GetTextAsync() =>
        clipboard.GetTextAsync();

    /// <inheritdoc/>
    public Task SetTextAsync(string text) =>
        clipboard.SetTextAsync(text);
}
