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
}
