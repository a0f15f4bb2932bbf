/*
 * Finds, reads and saves preset files. Saved presets live in a My Presets folder under app data,
 * built-in ones are embedded resources, and both are parsed with PresetSerializer. A read throws
 * InvalidDataException when the serializer yields null. Saving parses the bytes before writing
 * them.
 */
using System.IO;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

public static class PresetFiles
{
    public const string Extension = ".gs5preset";

    static DirectoryInfo SavedDirectory => new(Path.Join(AppDirectories.AppData.FullName, "My Presets"));

    public static async Task<FileInfo?> FindSavedAsync(string presetName)
    {
        // Nothing is saved before the first save creates the folder.
        if (!SavedDirectory.Exists)
            return null;
        // A file matches on its base name or, failing that, on the name stored inside it, ignoring
        // case. Only the second check reads the file, so an unreadable preset reached before a
        // match makes the search throw.
        foreach (var file in SavedDirectory.EnumerateFiles())
            if (string.Equals(Path.GetFileNameWithoutExtension(file.Name), presetName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals((await ReadAsync(file)).Name, presetName, StringComparison.OrdinalIgnoreCase))
                return file;
        return null;
    }

    public static async Task<PresetDocument> ReadAsync(FileInfo file)
    {
        await using var fileStream = file.OpenRead();
        return await PresetSerializer.ReadAsync(fileStream) ?? throw new InvalidDataException($"'{file.Name}' is invalid.");
    }

    public static async Task<PresetDocument> ReadBuiltInAsync(string id)
    {
        var assembly = typeof(PresetFiles).Assembly;
        // For the id "Work", the resource looked up is
        // Tachyon.Client.Assets.Presets.Work.gs5preset.
        var resourceName = $"Tachyon.Client.Assets.Presets.{id}{Extension}";
        await using var resourceStream = assembly.GetManifestResourceStream(resourceName) ?? throw new FileNotFoundException($"'{id}' is not a known built-in preset.");
        return await PresetSerializer.ReadAsync(resourceStream) ?? throw new InvalidDataException($"'{id}' is not a valid built-in preset.");
    }

    public static async Task<FileInfo> SaveAsync(ReadOnlyMemory<byte> preset, FileInfo? replacing = null)
    {
        // Only a new save creates the folder; a replacement expects it to exist already.
        if (replacing is null)
            SavedDirectory.Create();
        var presetData = await PresetSerializer.ReadAsync(new MemoryStream(preset.ToArray())) ?? throw new ArgumentException($"The specified {nameof(preset)} is invalid.", nameof(preset));
        // New saves use the legalized preset name; replacements pass the legalized name to
        // FileSystem.GetAlternateFileName.
        FileInfo file = replacing is null ? new(Path.Join(SavedDirectory.FullName, FileSystem.MakeFilenameLegal($"{presetData.Name}{Extension}"))) : new(FileSystem.GetAlternateFileName(Path.Join(SavedDirectory.FullName, FileSystem.MakeFilenameLegal($"{presetData.Name}{Extension}"))));
        // CreateNew fails if the file already exists, so a new save never overwrites a preset of
        // the same name.
        using var presetFile = file.Open(FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Delete);
        await presetFile.WriteAsync(preset);
        // The replaced file is deleted only after the new bytes are written and only when the
        // paths differ, so a failed write leaves it in place.
        if (!(replacing is null || string.Equals(replacing.FullName, file.FullName)))
            replacing?.Delete();
        return file;
    }
}
