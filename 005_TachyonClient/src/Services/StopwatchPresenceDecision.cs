
namespace Tachyon.Client.Services;

/// <summary>
/// Readonly, so both fields are fixed once initialized.
/// </summary>
public readonly struct StopwatchPresenceDecision : IEquatable<StopwatchPresenceDecision>
{
    public bool IsShown { get; init; }

    public StopwatchDelayAction DelayAction { get; init; }
}
