using MudBlazor;
using Tachyon.BrowserHost.Components;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// Picks a file by uploading it: the person chooses one in the browser and it is copied into the data folder's
/// Uploads folder, which is where the app reads it.
/// </summary>
sealed class BrowserFilePicker(IDialogService dialogService) : IAppFilePicker
{
    public async Task<FileInfo?> PickAsync(string title, params IReadOnlyList<string> fileExtensions)
    {
        var dialog = await dialogService.ShowAsync<UploadDialog>(title, new DialogParameters<UploadDialog> { { d => d.FileExtensions, fileExtensions } });
        return (await dialog.Result)?.Data as FileInfo;
    }
}
