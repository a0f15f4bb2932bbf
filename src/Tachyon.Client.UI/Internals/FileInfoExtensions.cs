namespace Tachyon.Client.Internals;

static class FileInfoExtensions
{
    /// <summary>
    /// Deletes the file off the calling thread, reporting a failure rather than throwing it.
    /// </summary>
    public static async Task<(bool IsRemoved, Exception? Failure)> TryDeleteAsync(this FileInfo file)
    {
        try
        {
            await Task.Run(file.Delete);
            return (true, null);
        }
        catch (Exception ex)
        {
            return (false, ex);
        }
    }
}
