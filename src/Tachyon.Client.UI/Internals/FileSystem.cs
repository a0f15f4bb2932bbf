namespace Tachyon.Client.Internals;

/// <summary>
/// File names made from what a person typed.
/// </summary>
static class FileSystem
{
    /// <summary>
    /// The name with each character a file name can't hold replaced by an underscore.
    /// </summary>
    public static string MakeFilenameLegal(string fileName) =>
        string.Concat(fileName.Select(character => Path.GetInvalidFileNameChars().Contains(character) ? '_' : character));

    /// <summary>
    /// The path itself when no file is there, otherwise the first of "name (2).ext", "name (3).ext", ... that is free;
    /// the name is made legal first.
    /// </summary>
    public static string GetAlternateFileName(string path)
    {
        var directory = Path.GetDirectoryName(path) ?? "";
        var name = MakeFilenameLegal(Path.GetFileNameWithoutExtension(path));
        var extension = Path.GetExtension(path);
        var candidate = Path.Join(directory, $"{name}{extension}");
        for (var number = 2; File.Exists(candidate); ++number)
            candidate = Path.Join(directory, $"{name} ({number}){extension}");
        return candidate;
    }
}
