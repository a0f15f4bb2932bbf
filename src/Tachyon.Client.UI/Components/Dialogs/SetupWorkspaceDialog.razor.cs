/*
 * Runs a two-step setup for a new workspace: step one asks for a person's name, step two for a
 * preset source. OnInitializedAsync loads saved presets from app-data folders and built-in ones
 * from embedded resources, then picks a default source. The stepper asks PreventStepChangeAsync
 * before moving forward. HandleFinishOnClickAsync closes with a SetupWorkspaceDialogResult whose
 * OpenPreset opens a new stream on each call. The agent option first switches into an agent step
 * through GoToCopilot, and a later Finish passes on agentPreset once it holds a preset.
 */
using System.IO;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudExtensions;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Dialogs;

public partial class SetupWorkspaceDialog : ComponentBase
{
    int activeStepIndex;
    AgentSetupPreset agentPreset;
    IReadOnlyList<OfferedPreset> builtInPresets = [];
    bool isGoingToAgentStep;
    bool isPicking;
    bool isShowingPresetSummary;
    string personName = "";
    string? presetFile;
    /// <summary>
    /// Preset source: 3 built-in, 2 saved, 1 from a file, 0 an agent, as set by the cards in
    /// PresetCards.
    /// </summary>
    int presetOption;
    (FileInfo File, PresetDocument Document)? pickedPreset;
    string? pickedPresetError;
    IReadOnlyList<OfferedPreset> savedPresets = [];
    bool savePresetFile;
    /// <summary>
    /// These two stay null when OnInitializedAsync finds no preset of that kind, since
    /// FirstOrDefault then returns null.
    /// </summary>
    OfferedPreset selectedBuiltInPreset = null!;
    OfferedPreset selectedSavedPreset = null!;
    AgentSetupStartingPoint startingPoint;
    /// <summary>
    /// Replaced with a new object on each GoToCopilot call, so anything keyed on it sees a new
    /// identity even when startingPoint holds equal values.
    /// </summary>
    object startingPointKey = new();
    MudStepperExtended stepper = default!;
    MudForm step1Form = default!;
    MudForm step2Form = default!;
    MudTextField<string> step1FormFirstControl = default!;

    [Parameter] public IClientSession ClientSession { get; set; } = null!;

    /// <summary>
    /// A file choice counts only once a file has been picked and parsed; a failed open or parse
    /// clears pickedPreset.
    /// </summary>
    bool IsPresetChosen => presetOption is 1 && pickedPreset is not null;

    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = null!;

    async Task HandleBrowseOnClickAsync()
    {
        try
        {
            var file = await FilePicker.PickAsync("Choose a Preset", ".gs5preset");
            // Null means the picker was cancelled; the earlier pick, if any, stays.
            if (file is null)
                return;
            // ReadPresetAsync disposes the stream and throws on a malformed preset, which the
            // catch below turns into pickedPresetError.
            var document = await ReadPresetAsync(file.OpenRead());
            pickedPreset =
            (
                file,
                document
            );
            pickedPresetError = null;
        }
        catch (Exception ex)
        {
            pickedPreset = null;
            pickedPresetError = ex.Demystify().Message;
        }
    }

    async Task HandleDeleteSavedPresetOnClickAsync()
    {
        var savedPreset = selectedSavedPreset;
        // The file is deleted first; the list and selection change only if that succeeded.
        var (isRemoved, failure) = await savedPreset.File!.TryDeleteAsync();
        if (!isRemoved)
        {
            await DialogService.ShowMessageBox("Unable to delete preset", failure!.Message, yesText: "OK");
            return;
        }
        // Except compares OfferedPreset records by value, removing the deleted entry; the
        // selection then moves to the first remaining preset, or to null when none is left.
        savedPresets = savedPresets.Except([ savedPreset ]).ToArray();
        selectedSavedPreset = savedPresets.FirstOrDefault()!;
        await InvokeAsync(StateHasChanged);
    }

    async Task HandleBuildOnThisWithAiOnClickAsync()
    {
        var isBuildChosen = await DialogService.ShowMessageBox("Have an AI set this workspace up? (preview)",
            markupMessage: new MarkupString(Markdig.Markdown.ToHtml($"""
                This opens **Grindstone Copilot**, your local Grindstone server's assistant — a preview feature, and straightforward to turn off in Settings (under the Copilot category) if you'd rather not use it. Copilot builds a preset specifically for this workspace, following what you describe and guided by the UI's {GenerativeUIKitHintName} skill.
                
                > This **isn't a chat you ask questions of** — it **builds a preset and hands it back here for you to review before creating the workspace**.
                
                Requires that Grindstone's [AI Services](/Settings) are set up, sign‑in, and internet access while it's working; Copilot can use web search if you enable it for it.
                """, MarkdownRendering.Pipeline)),
            "Build it", cancelText: "Keep it simple");
        // ShowMessageBox yields null when dismissed, so only an explicit Build it (true) leads on
        // to the agent step.
        if (isBuildChosen == true)
            GoToCopilot();
    }

    async Task HandleFinishOnClickAsync()
    {
        if (!await IsStep2ValidAsync())
            return;

        // In the agent step, Finish takes the preset the agent gave back once it checks out.
        if (presetOption is 0 && isGoingToAgentStep)
        {
            // Without a preset from the agent, Finish does nothing; each OpenPreset call copies
            // the bytes into a new MemoryStream, so every reader gets its own stream at position
            // 0.
            if (agentPreset is { } preset)
                MudDialog.Close(DialogResult.Ok(new SetupWorkspaceDialogResult { OpenPreset = () => new MemoryStream(preset.Bytes.ToArray()), PersonName = personName }));
            return;
        }

        // The first Finish with the agent option only switches to the agent step, and the dialog
        // stays open.
        if (presetOption is 0)
        {
            GoToCopilot();
            return;
        }

        Func<Stream> openPreset;
        FileInfo? presetFileToSave = null;
        if (presetOption is 1 && pickedPreset is not null)
        {
            // Reopens the file at use time rather than reusing the parsed document, so the caller
            // reads the file as it is then.
            openPreset = () => pickedPreset!.Value.File.OpenRead();
            if (savePresetFile)
                presetFileToSave = pickedPreset.Value.File;
        }
        else if (presetOption is 2)
            openPreset = () => selectedSavedPreset.File!.OpenRead();
        else if (presetOption is 3)
            openPreset = () =>
            {
                // Func<Stream> is synchronous, so the serializer's write is waited on by blocking;
                // the stream is then rewound so the reader starts at its beginning.
                var output = new MemoryStream();
                PresetSerializer.WriteAsync(output, selectedBuiltInPreset.Document!).GetAwaiter().GetResult();
                output.Position = 0;
                return output;
            };
        else
            return;

        MudDialog.Close(DialogResult.Ok(new SetupWorkspaceDialogResult
        {
            OpenPreset = openPreset,
            PersonName = personName,
            PresetFileToSave = presetFileToSave
        }));
    }

    async Task HandleStep1SubmitAsync()
    {
        // Advances only when the name form validates; otherwise focus goes back to the first field
        // without waiting for it.
        await step1Form.Validate();
        if (step1Form.IsValid)
            activeStepIndex = 1;
        else
            _ = step1FormFirstControl.FocusAsync();
    }

    async Task<bool> IsStep2ValidAsync()
    {
        await step2Form.Validate();
        if (presetOption is 1)
            return IsPresetChosen && step2Form.IsValid;
        return step2Form.IsValid;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var savedPresets0 = new List<OfferedPreset>();
        // Looks in My Presets, then Downloaded Presets, under the app-data folder; a folder that
        // doesn't exist is skipped.
        foreach (var directoryName in new[] { "My Presets", "Downloaded Presets" })
        {
            var directory = new DirectoryInfo(Path.Join(AppDirectories.AppData.FullName, directoryName));
            if (!directory.Exists)
                continue;
            foreach (var file in directory.EnumerateFiles("*.gs5preset").OrderBy(file => file.Name))
            {
                // A file that fails to open or parse is left out silently, unlike in
                // HandleBrowseOnClickAsync where the error is shown; a malformed built-in preset
                // below instead throws out of OnInitializedAsync.
                try
                {
                    savedPresets0.Add(new OfferedPreset
                    {
                        Document = await ReadPresetAsync(file.OpenRead()),
                        File = file
                    });
                }
                catch
                {
                    continue;
                }
            }
        }
        savedPresets = savedPresets0;
        // The built-in presets are the ones the app carries (Assets/Presets).
        var builtInPresets0 = new List<OfferedPreset>();
        foreach (var resourceName in typeof(SetupWorkspaceDialog).Assembly.GetManifestResourceNames().Where(name => name.StartsWith(BuiltInPresetPrefix, StringComparison.Ordinal)).Order())
            builtInPresets0.Add(new OfferedPreset
            {
                BuiltInId = resourceName[BuiltInPresetPrefix.Length..^".gs5preset".Length],
                Document = await ReadPresetAsync(typeof(SetupWorkspaceDialog).Assembly.GetManifestResourceStream(resourceName)!)
            });
        builtInPresets = builtInPresets0;
        // Default source: built-in if any exist, else saved if any, else from a file; with no
        // built-ins but one saved preset, presetOption becomes 2.
        presetOption = builtInPresets.Count > 0 ? 3 : savedPresets.Count > 0 ? 2 : 1;
        selectedSavedPreset = savedPresets.FirstOrDefault()!;
        selectedBuiltInPreset = builtInPresets.FirstOrDefault()!;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The stepper shows its first step only once its steps have registered, after its own first render; the
        // name field focuses itself then (AutoFocus).
        if (firstRender && step1FormFirstControl is not null)
            await step1FormFirstControl.FocusAsync();
    }

    /// <summary>
    /// Returning true blocks the step change: forward from step 0 when the name form is invalid,
    /// forward from step 1 when IsStep2ValidAsync fails; going back is never blocked.
    /// </summary>
    public async Task<bool> PreventStepChangeAsync(StepChangeDirection direction, int targetIndex)
    {
        if (direction is StepChangeDirection.Forward)
        {
            if (activeStepIndex is 0)
            {
                await step1Form.Validate();
                return !step1Form.IsValid;
            }
            if (activeStepIndex is 1)
                return !await IsStep2ValidAsync();
        }
        return false;
    }

    const string BuiltInPresetPrefix = "Tachyon.Client.Assets.Presets.";

    /// <summary>
    /// What the agent setup hand-off calls the instructions it gives the agent.
    /// </summary>
    const string GenerativeUIKitHintName = "preset-building";

    /// <summary>
    /// A malformed preset throws, with what is wrong with it and where, as the message.
    /// </summary>
    static async Task<PresetDocument> ReadPresetAsync(Stream stream)
    {
        await using (stream)
        {
            var (document, fault) = await PresetSerializer.TryReadAsync(stream);
            // With a location the message reads "The preset is not valid at <location>:
            // <problem>", and without one "The preset is not valid: <problem>".
            return fault is null ? document : throw new InvalidDataException($"The preset is not valid{(string.IsNullOrEmpty(fault.Location) ? "" : $" at {fault.Location}")}: {fault.Problem}");
        }
    }

    /// <summary>
    /// The agent step: an agent builds a preset from the starting point and hands it back as <see cref="agentPreset"/>.
    /// </summary>
    void GoToCopilot()
    {
        // The agent always starts from the embedded GeneralTimeTracking preset, not from whatever
        // is selected in step 2.
        startingPoint = new AgentSetupStartingPoint { Open = () => typeof(SetupWorkspaceDialog).Assembly.GetManifestResourceStream($"{BuiltInPresetPrefix}GeneralTimeTracking.gs5preset")!, Source = PresetSource.GeneralTimeTracking };
        startingPointKey = new();
        isGoingToAgentStep = true;
    }

    IReadOnlyList<PresetCard> PresetCards =>
    [
        new() { Icon = Icons.Material.Filled.Inventory2, IsSelected = presetOption is 3, Select = () => presetOption = 3, Title = "Built In", Subtitle = "Start from a preset that comes with the app" },
        new() { Icon = Icons.Material.Filled.Bookmarks, IsSelected = presetOption is 2, Select = () => presetOption = 2, Title = "Saved", Subtitle = "Start from a preset you saved" },
        new() { Icon = Icons.Material.Filled.FileOpen, IsSelected = presetOption is 1, Select = () => presetOption = 1, Title = "From a File", Subtitle = "Start from a preset file" },
        new() { Icon = Icons.Material.Filled.SmartToy, IsSelected = presetOption is 0, Select = () => presetOption = 0, Title = "With an Agent", Subtitle = "Have an AI agent build a preset" }
    ];

    [Inject] IDialogService DialogService { get; set; } = default!;

    [Inject] IAppFilePicker FilePicker { get; set; } = default!;

    sealed record PresetCard
    {
        public string Icon { get; init; } = "";

        public bool IsSelected { get; init; }

        public Action Select { get; init; } = null!;

        public string Subtitle { get; init; } = "";

        public string Title { get; init; } = "";
    }

    sealed record OfferedPreset
    {
        public PresetDocument? Document { get; init; }

        public FileInfo? File { get; init; }

        public string? BuiltInId { get; init; }
    }
}
