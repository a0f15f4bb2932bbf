using System.IO;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Returned by the setup dialog when a preset is chosen; the Copilot path closes without it.
/// </summary>
public class SetupWorkspaceDialogResult
{
    /// <summary>
    /// Each call opens a new stream that the caller must dispose.
    /// </summary>
    public required Func<Stream> OpenPreset { get; set; }

    public required string PersonName { get; set; }

    public FileInfo? PresetFileToSave { get; set; }

    /// <summary>
    /// A result that sets the workspace up with no preset: its preset is <see cref="Stream.Null"/>.
    /// </summary>
    public static SetupWorkspaceDialogResult Create(string personName = "") => new() { OpenPreset = () => Stream.Null, PersonName = personName };
}
