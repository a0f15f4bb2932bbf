/*
 * Reads and writes clipboard text; a read may yield null.
 */
namespace Tachyon.Client.Services;

public interface IAppClipboard
{
    Task<string?> GetTextAsync();

    Task SetTextAsync(string text);
}
