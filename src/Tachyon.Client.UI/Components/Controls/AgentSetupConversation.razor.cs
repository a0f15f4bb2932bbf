using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Controls;

/// <summary>
/// A virtual agent conversation used to set up a Grindstone.
/// </summary>
public partial class AgentSetupConversation : ComponentBase
{
    /// <summary>
    /// Used only as the suggested name when saving; the saver decides where it goes.
    /// </summary>
    private const string handoffFileName = "Grindstone Setup Instructions.md";

    /// <summary>The client session presets are checked against.</summary>
    [Parameter]
    public IClientSession? ClientSession { get; set; }

    [Inject]
    private IAppClipboard? Clipboard { get; set; }

    [Inject]
    private IDialogService? DialogService { get; set; }

    [Inject]
    private IAppFilePicker? FilePicker { get; set; }

    [Inject]
    private IAppFileSaver? FileSaver { get; set; }

    [Inject]
    private IJSRuntime? JSRuntime { get; set; }

    [Inject]
    private ILogger<AgentSetupConversation>? Logger { get; set; }

    /// <summary>Where the agent starts — a new preset, or the preset assigned to the Grindstone.</summary>
    [Parameter]
    public AgentSetupStartingPoint StartingPoint { get; set; } = null!;

    /// <summary>When the user chooses or pastes a preset, changing the preset being established.</summary>
    [Parameter]
    public EventCallback<AgentSetupPreset> PresetChanged { get; set; }

    /// <summary>A message in the conversation.</summary>
    private abstract record Message;

    /// <summary>An agent message which doesn't assert a preset.</summary>
    /// <param name="Text">The agent's message text.</param>
    private sealed record NoticeMessage(string Text) : Message;

    /// <summary>An agent message which asks the agent to tidy a preset that doesn't check out.</summary>
    /// <param name="Faults">The faults the agent is asked to tidy away.</param>
    private sealed record FaultsMessage(IReadOnlyList<PresetFault> Faults) : Message;

    /// <summary>An agent message which asserts a preset only after its document checks out.</summary>
    /// <param name="Document">The preset document the message asserts — <em>this exact document</em>.</param>
    private sealed record PreviewMessage(PresetDocument Document) : Message;

    /// <summary>The fault messages whose instructions the user has already set aside to hand over.</summary>
    private readonly HashSet<FaultsMessage> copiedFaultsMessages = [];

    /// <summary>The instructions set aside to hand to another agent, once composed.</summary>
    private string? handoff;

    /// <summary>Whether a check is being made.</summary>
    private bool isBusy;

    /// <summary>Whether the instructions have been set aside to hand over.</summary>
    private bool isInstructionsCopied;

    /// <summary>The conversation so far.</summary>
    private readonly List<Message> messages = [];

    /// <summary>How many faults the starting document had.</summary>
    private int startingFaultCount;

    /// <summary>The conversation, for focusing it once a message arrives.</summary>
    private ElementReference thread;

    /// <summary>Whether a message has been added to the conversation.</summary>
    private bool wasMessageAdded;

    /// <summary>Checks a preset held in memory.</summary>
    /// <param name="bytes">The preset.</param>
    private async Task CheckAsync(byte[] bytes)
    {
        using var buffer = new MemoryStream(bytes);
        var faults = await ClientSession!.CheckPresetAsync(buffer);
        // Any new check, passing or failing, discards the composed handoff and every copied mark,
        // so nothing copied earlier is shown as copied for the new preset.
        handoff = null;
        isInstructionsCopied = false;
        copiedFaultsMessages.Clear();
        if (faults.Count > 0)
        {
            messages.Add(new FaultsMessage(faults));
            wasMessageAdded = true;
            // A faulty preset returns before loading, so no document and no preview exist for it.
            return;
        }
        // CheckPresetAsync has read the stream to its end; rewinding lets PresetSerializer.ReadAsync parse the same
        // bytes from the start, so the document built is exactly the one that was checked.
        buffer.Position = 0;
        var document = await PresetSerializer.ReadAsync(buffer);
        // PresetChanged is raised only for a preset with no faults; a faulty preset leaves the
        // parent holding whatever it last received.
        await PresetChanged.InvokeAsync(new() { Bytes = bytes, Document = document });
        messages.Add(new PreviewMessage(document));
        wasMessageAdded = true;
    }

    /// <summary>Copies a message's instructions onto the clipboard to hand to another agent.</summary>
    /// <param name="faultsMessage">The message whose instructions are copied.</param>
    private async Task HandleCopyAgentMessageOnClickAsync(FaultsMessage faultsMessage) =>
        await RunAsync(async () =>
        {
            // Each fault's instructions are separated by a blank line; with two faults the
            // clipboard holds "A", two line breaks, then "B".
            await Clipboard!.SetTextAsync(string.Join($"{Environment.NewLine}{Environment.NewLine}", faultsMessage.Faults.Select(fault => $"{fault.Location}: {fault.Problem}{(fault.ValidInstead is { Count: > 0 } validInstead ? $" Valid instead: {string.Join(", ", validInstead)}." : "")}")));
            // Recorded by reference to this message instance, so a later message holding equal
            // faults still counts as not copied only if it is a different record with different
            // contents.
            copiedFaultsMessages.Add(faultsMessage);
        });

    /// <summary>Copies the instructions onto the clipboard, ready to hand over.</summary>
    private async Task HandleCopyInstructionsOnClickAsync() =>
        await RunAsync(async () =>
        {
            await Clipboard!.SetTextAsync(await GetHandoffAsync());
            isInstructionsCopied = true;
        });

    /// <summary>Checks the preset on the clipboard.</summary>
    private async Task HandlePastePresetOnClickAsync() =>
        await RunAsync(async () =>
        {
            var text = await Clipboard!.GetTextAsync() ?? "";
            // Pasted text is encoded as UTF-8 so it is checked through the same byte path as a
            // chosen file.
            await CheckAsync(System.Text.Encoding.UTF8.GetBytes(text));
        });

    /// <summary>Saves the instructions as <em>Grindstone Setup Instructions.md</em>, ready to hand over.</summary>
    private async Task HandleSaveInstructionsOnClickAsync() =>
        await RunAsync(async () =>
        {
            using var handoffBytes = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(await GetHandoffAsync()));
            await FileSaver!.SaveAsync(handoffFileName, handoffBytes);
        });

    /// <summary>Lets the user pick a preset and checks it.</summary>
    private async Task HandleChooseFileOnClickAsync() =>
        await RunAsync(async () =>
        {
            var selected = await FilePicker!.PickAsync("Choose a Preset", ".gs5preset");
            // A cancelled pick ends quietly without a message or a check.
            if (selected is null)
                return;
            // The whole file is read into memory because CheckAsync needs the bytes both to check
            // and to pass on with PresetChanged.
            var bytes = await File.ReadAllBytesAsync(selected.FullName);
            await CheckAsync(bytes);
        });

    /// <summary>Checks the starting point's preset.</summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            // Opened inside the try so a failure to open the stream is reported like a failure to
            // check it.
            await using var source = StartingPoint.Open();
            var faults = await ClientSession!.CheckPresetAsync(source);
            // Kept so the count of faults in the starting document stays known after later checks
            // replace the conversation's focus.
            startingFaultCount = faults.Count;
            if (faults.Count > 0)
            {
                messages.Add(new FaultsMessage(faults));
                // No wasMessageAdded here: the first render has not happened yet, so there is no
                // thread to focus.
                return;
            }
            messages.Add(new NoticeMessage("Here's the Sketch. I'll need to make your Grindstone follow it."));
        }
        catch (Exception ex)
        {
            messages.Add(new NoticeMessage($"Something went wrong while checking the Sketch. ({ex.Message})"));
            Logger?.LogError(ex, "Setup agent failed");
        }
    }

    /// <summary>Focuses the conversation once a message has arrived.</summary>
    /// <param name="firstRender">Whether this is the component's first render.</param>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (wasMessageAdded)
        {
            // Cleared before awaiting focus so a render triggered meanwhile does not focus the
            // thread a second time.
            wasMessageAdded = false;
            await thread.FocusAsync();
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>The instructions handed to another agent, composed once and kept until the preset changes.</summary>
    private async Task<string> GetHandoffAsync()
    {
        // The cached text is reused until CheckAsync sets it back to null, so copying and then
        // saving hand over the same text without composing it twice.
        if (handoff is not null)
            return handoff;
        // The handoff is always composed from the starting point, never from a preset chosen or
        // pasted since.
        await using var source = StartingPoint.Open();
        handoff = await ClientSession!.GetAgentSetupHandoffAsync(source, StartingPoint.Source);
        return handoff;
    }

    /// <summary>Runs an action, disabling the form until it has completed.</summary>
    /// <param name="action">The action.</param>
    private async Task RunAsync(Func<Task> action)
    {
        // A click that arrives while another action is still awaiting is dropped rather than
        // queued, so two checks or copies never interleave over the shared fields.
        if (isBusy)
            return;
        isBusy = true;
        try
        {
            await action();
        }
        catch (Exception ex)
        {
            // Failures are turned into a notice in the conversation instead of propagating, so one
            // failed click leaves the component usable.
            messages.Add(new NoticeMessage($"Something went wrong while checking the Sketch. ({ex.Message})"));
            wasMessageAdded = true;
            Logger?.LogError(ex, "Setup agent failed");
        }
        finally
        {
            // Cleared in finally so a thrown action still re-enables the form.
            isBusy = false;
        }
    }
}
