/*
 * Builds an Excel workbook on a stream from an async sequence of sheets. WriteAsync creates the
 * package and then writes each sheet in the order it arrives. One shared string table and one
 * stylesheet collect entries from every sheet and are written once, after the last sheet. Sheets
 * that record a print range get a print-titles name afterward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Tachyon.Services.Views;

public static partial class ViewXlsx
{
    private const string dateTimeFormatCode = "yyyy-mm-dd hh:mm:ss";
    /// <summary>
    /// The brackets let hours run past 24, so 27 hours shows as 27:00:00.
    /// </summary>
    private const string durationFormatCode = "[h]:mm:ss";
    private const string generalFormatCode = "General";
    private const string integerFormatCode = "#,##0";

    /// <summary>
    /// These are Excel's limits on cell text, columns, rows and sheet-name length.
    /// </summary>
    private const int maximumCellTextLength = 32_767;
    private const int maximumColumnCount = 16_384;
    private const double maximumColumnWidth = 60;
    private const int maximumRowCount = 1_048_576;
    private const int maximumSheetNameLength = 31;
    private const double minimumColumnWidth = 6;

    /// <summary>
    /// Excel's 1900 date system counts days from here for dates after February 1900; for example,
    /// 1900-03-01 is serial 61.
    /// </summary>
    private static readonly DateTime earliestSerialDateTime = new(1899, 12, 30);
    /// <summary>
    /// Excel forbids these characters in sheet names.
    /// </summary>
    private static readonly char[] invalidSheetNameCharacters = ['[', ']', ':', '*', '?', '\\', '/'];

    public static async Task WriteAsync(
        Stream stream,
        IAsyncEnumerable<ViewXlsxSheet> sheets,
        TimeZoneInfo timeZone,
        CancellationToken cancellationToken = default)
    {
        using var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook);

        var workbookPart = document.AddWorkbookPart();
        workbookPart.Workbook = new Workbook(new Sheets());

        var sharedStrings = new SharedStrings();
        var styles = new Styles();
        // The comparison ignores case because Excel treats sheet names that differ only in case as
        // the same.
        var sheetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        var printedPages = new List<(string Name, string Range, string Orientation)>();

        await foreach (var sheet in sheets.WithCancellation(cancellationToken).ConfigureAwait(false))
            WriteSheet(workbookPart, sheet, sheetNames, sharedStrings, styles, printedPages, timeZone);

        // These are written after the loop because every sheet adds entries to them.
        sharedStrings.Write(workbookPart);
        styles.Write(workbookPart);
        // The $1:$1 print title repeats the first row on each printed page. LocalSheetId is the
        // entry's position in printedPages.
        if (printedPages.Count > 0)
            workbookPart.Workbook.Append(new DefinedNames(printedPages.Select(printedPage => new DefinedName
            {
                Name = "_xlnm.Print_Titles",
                LocalSheetId = (uint)printedPages.IndexOf(printedPage),
                Text = $"'{printedPage.Name}'!$1:$1"
            })));

        document.Save();
    }

    private readonly record struct PreparedCell(CellKind Kind, string Value, uint StyleIndex);

    private enum CellKind
    {
        Boolean,
        Error,
        Number,
        SharedString
    }

    private sealed partial class SharedStrings
    {
        /// <summary>
        /// Maps each text to its position in texts, so repeated text is stored once.
        /// </summary>
        private readonly Dictionary<string, int> indices = new(StringComparer.Ordinal);
        private readonly List<string> texts = [];

        public int ReferenceCount { get; private set; }

        public List<string> Texts => texts;
    }

    private sealed partial class Styles
    {
        public const uint HeaderStyleIndex = 1;

        /// <summary>
        /// Number format ids below 164 are built into SpreadsheetML, so custom formats start here.
        /// </summary>
        private const uint firstCustomNumberFormatId = 164;
        private readonly List<(uint Id, bool Underlined)> bodyCellFormats = [];
        /// <summary>
        /// Reuses one cell format for each distinct pairing of number format and underline.
        /// </summary>
        private readonly Dictionary<(uint Id, bool Underlined), uint> bodyStyleIndices = [];
        private readonly Dictionary<string, uint> numberFormatIds = [];
        private readonly List<(uint Id, string FormatCode)> customNumberFormats = [];
    }
}

public sealed record ViewXlsxSheet(string ViewName, ViewPerspectiveSnapshot Snapshot);
