// Stands in for CommunityToolkit.Maui's file saver (FileSaver, IFileSaver, FileSaverResult), which no registry here
// serves. The toolkit asks where to save with the platform's save panel; this plain stand-in has none and saves into the
// user's Downloads folder.
namespace CommunityToolkit.Maui.Storage;

/// <summary>Saves a file where the person chooses.</summary>
public interface IFileSaver
{
    /// <summary>Saves <paramref name="stream"/> as a file named <paramref name="fileName"/>.</summary>
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

/// <summary>The outcome of a save: the file's path, or the exception that stopped it.</summary>
public sealed record FileSaverResult(string? FilePath, Exception? Exception)
{
    /// <summary>Whether the file was saved.</summary>
    public bool IsSuccessful => Exception is null;
}

/// <summary>The file saver.</summary>
public static class FileSaver
{
    /// <summary>The file saver of this platform.</summary>
    public static IFileSaver Default { get; } = new DownloadsFileSaver();

    sealed class DownloadsFileSaver : IFileSaver
    {
        public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                var directory = Directory.CreateDirectory(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
                var path = Path.Join(directory.FullName, Path.GetFileName(fileName));
                await using var file = File.Create(path);
                await stream.CopyToAsync(file, cancellationToken);
                return new(path, null);
            }
            catch (Exception exception)
            {
                return new(null, exception);
            }
        }
    }
}
