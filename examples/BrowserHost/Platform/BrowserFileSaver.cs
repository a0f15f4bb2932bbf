using Microsoft.JSInterop;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// Saves a file as a download; where the browser puts it is not known here.
/// </summary>
sealed class BrowserFileSaver(IJSRuntime jsRuntime) : IAppFileSaver
{
    public async Task<AppFileSaveResult> SaveAsync(string fileName, Stream stream)
    {
        try
        {
            using var streamReference = new DotNetStreamReference(stream, leaveOpen: true);
            await jsRuntime.InvokeVoidAsync("tachyonHost.downloadFileFromStream", fileName, streamReference);
            return new AppFileSaveResult();
        }
        catch (Exception ex) when (ex is JSException or JSDisconnectedException or TaskCanceledException)
        {
            return new AppFileSaveResult { IsSuccessful = false, Exception = ex };
        }
    }
}
