using System;
using System.IO;
using Tachyon.Data;

namespace Tachyon.Client.Components.Controls;

/// <summary>Where the agent starts: a new preset, or the preset assigned to the Grindstone.</summary>
public sealed record AgentSetupStartingPoint
{
    /// <summary>Opens the starting point.</summary>
    public Func<Stream> Open { get; init; } = null!;

    /// <summary>Where the starting point's text came from.</summary>
    public PresetSource Source { get; init; }

    /// <summary>The text to hand over as-is; otherwise, the preset's current text.</summary>
    public string? Text { get; init; }
}
