using System;
using Tachyon.Data;

namespace Tachyon.Client.Components.Controls;

/// <summary>A preset being set up — its bytes and its parsed form.</summary>
public sealed record AgentSetupPreset
{
    /// <summary>The preset, as its bytes.</summary>
    public ReadOnlyMemory<byte> Bytes { get; init; }

    /// <summary>The preset, parsed.</summary>
    public PresetDocument Document { get; init; } = null!;
}
