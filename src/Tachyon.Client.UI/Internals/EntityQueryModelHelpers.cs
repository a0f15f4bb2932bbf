namespace Tachyon.Data;

/// <summary>
/// Checks and tidies of the names typed into the dialogs.
/// </summary>
static class EntityQueryModelHelpers
{
    /// <summary>
    /// Whether the text has anything but white space.
    /// </summary>
    public static bool NotEmpty(string? text) => !string.IsNullOrWhiteSpace(text);

    /// <summary>
    /// The text without white space around it; null becomes empty.
    /// </summary>
    public static string Trim(string? text) => text?.Trim() ?? "";
}
