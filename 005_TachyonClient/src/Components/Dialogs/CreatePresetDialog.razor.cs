using CodeBeam.MudBlazor.Extensions;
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
public class CreatePresetDialog : ReactiveComponentBase
{
    string? authorLink;
    string? authorName;
    string? choices;
    string? description;
    bool isCreating;
    string? name;
    bool savesForLater;
    readonly HashSet<Guid> starterWorkItemIds = [];

    string? AuthorLinkError { get; }

    Uri? AuthorUrl { get; }

    bool CanCreate { get; }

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
    /// Gets or sets the person labels.
    /// </summary>
    [Parameter]
    public SelectionLabels? PersonLabels { get; set; }

    /// <summary>
    /// Gets or sets the item labels.
    /// </summary>
    [Parameter]
    public SelectionLabels? WorkItemLabels { get; set; }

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
                // A null description falls back to the one in the load information; only the
                // "accompanying" setting, in any letter case, includes the chosen starter items in
                // the preview.
                var options = new PresetOptions(
                    Name: name!,
                    AuthorName: authorName!,
                    AuthorUrl: AuthorUrl,
                    Description: description ?? Contents.LoadInformation["description"],
                    Preview: new(
                        choices: Contents.Choices,
                        shownStarterWorkItemIds: App.Instance.Configuration["Features:Presets:PreselectedStarterWorkItems"]?.ToLowerInvariant() switch
                        {
                            "accompanying" => starterWorkItemIds,
                            _ => []
                        },
                        viewModeIsOutline: Contents.ViewModeIsOutline),
                    Debut: App.Instance.ClientSession is null ? (PresetPreviewDebut.SelectWorkspaceTemplate | PresetPreviewDebut.PickingWorkTemplate) : 0u,
                    WorkItemLabels: WorkItemLabels?.ToPresetVocabularyItem(),
                    PersonLabels: PersonLabels?.ToPresetVocabularyItem(),
                    ViewModeIsOutline: Contents.ViewModeIsOutline);
                // Not disposed here because the same stream is handed to the caller in the dialog
                // result.
                var preset = new MemoryStream();
                // Runs creation off the calling context so building the preset does not hold up
                // the UI.
                await Task.Run(() => clientSession.CreatePresetAsync(options, preset).AsTask());
                // The bytes are copied with ToArray, so the stream stays at whatever position
                // creation left it when returned.
                if (savesForLater)
                    await FileSaver.SaveAsync(replacing => PresetFiles.SaveAsync(preset.ToArray(), replacing), "Save Preset As (You Can Share It!)");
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
