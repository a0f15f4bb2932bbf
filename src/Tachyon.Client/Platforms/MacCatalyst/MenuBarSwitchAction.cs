namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// The actions that may be requested by switch picker buttons.
/// </summary>
internal enum MenuBarSwitchAction
{
    /// <summary>
    /// Opens the paginated choices; a preceding search field appears only when the count fits the caller's limit.
    /// </summary>
    Enter,

    /// <summary>
    /// Starts the choice immediately after its stopwatch countdown finishes.
    /// </summary>
    Start,

    /// <summary>
    /// Requests the usual change-work-item confirmation, producing the double-space alert, then starts it after an explicit confirmation or a confirmation-free selection.
    /// </summary>
    Change,

    /// <summary>
    /// Opens the one editable textual item, then confirms and starts its creation after its countdown finishes.
    /// </summary>
    CreateWorkItem
}
