/*
 * Picks a file under a title, offering the given extensions; the result may be null.
 */
namespace Tachyon.Client.Services;

public interface IAppFilePicker
{
    Task<FileInfo?> PickAsync(string title, params IReadOnlyList<string> fileExtensions);
}
