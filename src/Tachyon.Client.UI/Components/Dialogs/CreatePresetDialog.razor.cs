using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.ComponentModel;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Provides the view binding for the <see cref="CreatePresetDialog" />.
/// </summary>
public partial class CreatePresetDialog : ReactiveComponentBase
{
    string? authorLink;
    string? authorName;
    string? choices;
    string? description;
    bool isCreating;
    string? name;
    bool savesForLater;
    readonly HashSet<Guid> starterWorkItemIds = [];

    string? AuthorLinkError => string.IsNullOrWhiteSpace(authorLink) || AuthorUrl is not null ? null : "The link must be a web address.";

    Uri? AuthorUrl => Uri.TryCreate(authorLink, UriKind.Absolute, out var url) ? url : null;

    bool CanCreate => !string.IsNullOrWhiteSpace(name) && AuthorLinkError is null;

    /// <summary>
    /// Gets or sets the client session.
    /// </summary>
    [Parameter]
    public IClientSession ClientSession { get; set; } = null!;

    /// <summary>
    /// Gets or sets the preset contents.
    /// </summary>
    [Parameter]
    public PresetContents Contents { get; set; } = null!;

    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Builds the preset into memory, optionally saves it to a file, then closes the dialog with
    /// the stream as the result.
    /// </summary>
    async Task HandleCreateOnClickAsync()
    {
        // Clicks while creation is not allowed do nothing, with no message shown.
        if (CanCreate)
        {
            // Set before any await so the view reflects progress; the finally clears it even when
            // creation or saving throws.
            isCreating = true;
            try
            {
                var clientSession = ClientSession;
                // The choices are one to a line; the author is named only when a name is given.
                var options = new PresetOptions
                {
                    Name = name!.Trim(),
                    Author = string.IsNullOrWhiteSpace(authorName) ? null : new PresetAttribution { Name = authorName.Trim() },
                    Choices = (choices ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
                    Description = description,
                    StarterWorkItemIds = [.. starterWorkItemIds]
                };
                // Not disposed here because the same stream is handed to the caller in the dialog
                // result.
                var preset = new MemoryStream();
                // Runs creation off the calling context so building the preset does not hold up
                // the UI.
                await Task.Run(() => clientSession.CreatePresetAsync(options, preset).AsTask());
                // The bytes are copied with ToArray, so the stream stays at whatever position
                // creation left it when returned. A preset saved for later is offered when a workspace is set up.
                // It is also handed to the person as a file, to share or to set a workspace up from elsewhere.
                if (savesForLater)
                {
                    await PresetFiles.SaveAsync(preset.ToArray(), await PresetFiles.FindSavedAsync(options.Name));
                    await FileSaver.SaveAsync(FileSystem.MakeFilenameLegal($"{options.Name}{PresetFiles.Extension}"), new MemoryStream(preset.ToArray()));
                }
                MudDialog.Close(DialogResult.Ok(preset));
            }
            finally
            {
                isCreating = false;
            }
        }
    }

    [Inject]
    IDialogService DialogService { get; set; } = null!;

    [Inject]
    IAppFileSaver FileSaver { get; set; } = null!;
}
