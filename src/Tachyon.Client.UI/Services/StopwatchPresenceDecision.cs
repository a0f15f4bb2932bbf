
/*
 * Pairs an IsShown flag with a DelayAction as an immutable value that compares equal only when
 * both fields match.
 */
namespace Tachyon.Client.Services;

/// <summary>
/// Readonly, so both fields are fixed once initialized.
/// </summary>
public readonly struct StopwatchPresenceDecision : IEquatable<StopwatchPresenceDecision>
{
    public bool IsShown { get; init; }

    public StopwatchDelayAction DelayAction { get; init; }

    public bool Equals(StopwatchPresenceDecision other) => IsShown == other.IsShown && DelayAction == other.DelayAction;

    public override bool Equals(object? obj) => obj is StopwatchPresenceDecision other && Equals(other);

    /// <summary>
    /// Hashes the same two fields Equals compares, so equal decisions always hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(IsShown, DelayAction);
}
