namespace Tachyon.Data;

internal sealed partial class PresetJsonException
{
    public PresetJsonException(string message, string relativePath, IReadOnlyList<string> validInstead)
        : base(message)
    {
        this.relativePath = relativePath;
        this.validInstead = validInstead;
    }

    /// <summary>
    /// Drops the " Path: … | LineNumber: … | BytePositionInLine: …" tail System.Text.Json puts on
    /// its messages, since the fault's path says where instead.
    /// </summary>
    public static string WithoutPosition(string message) =>
        message.IndexOf(" Path: ", StringComparison.Ordinal) is var index and >= 0 ? message[..index] : message;
}
