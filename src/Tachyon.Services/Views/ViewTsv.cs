namespace Tachyon.Services.Views;

using System.Buffers;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

/// <summary>
/// Tab-separated text for views.
/// </summary>
public static class ViewTsv
{
    /// <summary>
    /// Longest formula text allowed, 255 characters.
    /// </summary>
    private const int maximumFormulaTextLength = 255;
    /// <summary>
    /// Fields containing a quote, newline, carriage return or tab must be quoted, since these would
    /// otherwise break fields or rows.
    /// </summary>
    private static readonly char[] quotedCharacters = ['"', '\n', '\r', '\t'];

    /// <summary>
    /// The rows of a snapshot as tab-separated text with a header line of column names, for the clipboard.
    /// </summary>
    public static string Write(ViewPerspectiveSnapshot snapshot, TimeZoneInfo? timeZone = null)
    {
        var text = new System.Text.StringBuilder();
        text.Append(string.Join('\t', snapshot.Columns.Select(column => Field(column.Name)))).Append("\r\n");
        foreach (var row in snapshot.Rows)
            text.Append(string.Join('\t', row.Values.Select(value => Field(value.ToText(timeZone))))).Append("\r\n");
        return text.ToString();
    }

    /// <summary>
    /// A field holding a quote, a tab or a line break is quoted, with inner quotes doubled.
    /// </summary>
    static string Field(string text) =>
        text.IndexOfAny(quotedCharacters) < 0 ? text : $"\"{text.Replace("\"", "\"\"")}\"";
}
