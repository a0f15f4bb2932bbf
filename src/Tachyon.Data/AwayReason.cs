namespace Tachyon.Data;

/// <summary>
/// Why the person away flag is set. <see cref="None"/> means they are not away; the
/// monitor clears both the flag and its reason in one transaction whenever the
/// condition that set them is no longer observed.
/// </summary>
public enum AwayReason
{
    /// <summary>
    /// Zero, so a default value means not away.
    /// </summary>
    None,
    Idle,
    Locked,
    Asleep,
    SwitchedUser,
    RemoteDisconnected,
    WorkspaceClosed,
}
