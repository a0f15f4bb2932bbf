/*
 * Saves a stream's contents under a file name and reports the outcome.
 */
namespace Tachyon.Client.Services;

public interface IAppFileSaver
{
    Task<AppFileSaveResult> SaveAsync(string fileName, Stream stream);
}
