using IAppFilePicker = Tachyon.Client.Services.IAppFilePicker;

namespace Tachyon.Client;

/// <summary>
/// The MAUI implementation of <see cref="IAppFilePicker"/>.
/// </summary>
internal sealed class MauiAppFilePicker : IAppFilePicker
{
    private IFilePicker filePicker = FilePicker.Default;

    /// <inheritdoc/>
    public async Task<FileInfo?> PickAsync(string title, params IReadOnlyList<string> fileExtensions)
    {
        // With no extensions any file may be picked.
        FilePickerFileType? fileTypes = fileExtensions.Count == 0 ? null : new(new Dictionary<DevicePlatform, IEnumerable<string>>
        {
            [DevicePlatform.MacCatalyst] = fileExtensions,
        });
        FileResult? result = await filePicker.PickAsync(new PickOptions { PickerTitle = title, FileTypes = fileTypes });
        return result is null ? null : new FileInfo(result.FullPath);
    }
}
