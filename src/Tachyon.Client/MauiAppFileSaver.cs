/*
 * Adapts the Community Toolkit file saver to the client's save interface. It passes the name and
 * stream through and copies back only whether the save succeeded and any exception.
 */
using CommunityToolkit.Maui.Storage;
using IAppFileSaver = Tachyon.Client.Services.IAppFileSaver;

namespace Tachyon.Client;

/// <summary>
/// The MAUI implementation of <see cref="IAppFileSaver"/>.
/// </summary>
internal sealed class MauiAppFileSaver : IAppFileSaver
{
    private IFileSaver fileSaver = FileSaver.Default;

    /// <inheritdoc/>
    public async Task<Client.Services.AppFileSaveResult> SaveAsync(string fileName, Stream stream)
    {
        FileSaverResult result = await fileSaver.SaveAsync(fileName, stream);
        return new() { IsSuccessful = result.IsSuccessful, Exception = result.Exception };
    }
}
