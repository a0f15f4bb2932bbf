/*
 * Writes view snapshots into an xlsx workbook with the Open XML SDK. WriteSheet adds one worksheet
 * per view. It fills the SharedStrings and Styles accumulators shared across sheets and records
 * each sheet's print-title row in printedPages. Prepare decides how each value becomes a cell, and
 * Cell and ColumnName place it. The SharedStrings and Styles parts should be written after every
 * sheet has been added, since only then do they hold every text and format the cells refer to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Tachyon.Data;

namespace Tachyon.Services.Views;

public static partial class ViewXlsx
{
    /// <summary>
    /// Writes one sheet: a header row of column names (repeated on each printed page), then a row for each snapshot
    /// row, within the format's limits.
    /// </summary>
    private static void WriteSheet(WorkbookPart workbookPart, ViewXlsxSheet sheet, HashSet<string> sheetNames, SharedStrings sharedStrings, Styles styles, List<(string Name, string Range, string Orientation)> printedPages, TimeZoneInfo timeZone)
    {
        // SheetName also records the name, so later sheets avoid it.
        var name = SheetName(sheet.ViewName, sheetNames);
        var columns = sheet.Snapshot.Columns.Take(maximumColumnCount).ToList();
        // One row is kept back for the header, so the sheet never exceeds maximumRowCount rows.
        var rows = sheet.Snapshot.Rows.Take(maximumRowCount - 1).ToList();
        // Widths start at the header name's length and grow to the longest value's text.
        var widths = columns.Select(column => (double)column.Name.Length).ToArray();
        var sheetData = new SheetData();
        var header = new Row { RowIndex = 1 };
        for (var index = 0; index < columns.Count; ++index)
            header.Append(Cell(index, 1, new PreparedCell(CellKind.SharedString, sharedStrings.Add(columns[index].Name).ToString(CultureInfo.InvariantCulture), Styles.HeaderStyleIndex)));
        sheetData.Append(header);
        for (var rowIndex = 0; rowIndex < rows.Count; ++rowIndex)
        {
            // Row indexes are 1-based and row 1 is the header, so snapshot row 0 becomes row 2.
            var row = new Row { RowIndex = (uint)rowIndex + 2 };
            var values = rows[rowIndex].Values;
            // Values beyond the kept columns are dropped. A null value gives no cell at all, and
            // its width is not counted.
            for (var index = 0; index < columns.Count && index < values.Count; ++index)
            {
                if (Prepare(values[index], sharedStrings, styles, timeZone) is not PreparedCell cell)
                    continue;
                row.Append(Cell(index, (uint)rowIndex + 2, cell));
                // Widths use the value's full text, even when the written cell text is truncated
                // or written as a number.
                widths[index] = Math.Max(widths[index], values[index].ToText(timeZone).Length);
            }
            sheetData.Append(row);
        }
        var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
        // More than five columns switches the printed page to landscape.
        var orientation = columns.Count > 5 ? "landscape" : "portrait";
        // Children follow the order the spreadsheet schema requires: sheet views, columns, sheet
        // data, page setup. The frozen pane below row 1 keeps the header visible while scrolling.
        // Each width gets 2 added for padding and is then clamped.
        worksheetPart.Worksheet = new Worksheet(
            new SheetViews(new SheetView(new Pane { VerticalSplit = 1, TopLeftCell = "A2", ActivePane = PaneValues.BottomLeft, State = PaneStateValues.Frozen }) { WorkbookViewId = 0 }),
            new Columns(widths.Select((width, index) => new Column { Min = (uint)index + 1, Max = (uint)index + 1, Width = Math.Clamp(width + 2, minimumColumnWidth, maximumColumnWidth), CustomWidth = true })),
            sheetData,
            new PageSetup { Orientation = orientation == "landscape" ? OrientationValues.Landscape : OrientationValues.Portrait });
        // A Columns element with no Column children is not valid, so an empty sheet drops it.
        if (columns.Count == 0)
            worksheetPart.Worksheet.RemoveAllChildren<Columns>();
        var sheets = workbookPart.Workbook.Sheets!;
        // SheetId is counted before the append, so sheets are numbered 1, 2, 3 in the order they
        // are written.
        sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = (uint)sheets.Count() + 1, Name = name });
        // The name is quoted so that spaces and other characters in it still form a valid
        // reference to row 1.
        printedPages.Add((name, $"'{name}'!$1:$1", orientation));
    }

    /// <summary>
    /// A sheet name Excel takes: without the characters it refuses, at most 31 characters, and unlike the names
    /// before it.
    /// </summary>
    private static string SheetName(string viewName, HashSet<string> sheetNames)
    {
        // Refused characters become spaces. Surrounding spaces are trimmed, then leading and
        // trailing apostrophes.
        var cleaned = new string([.. viewName.Select(character => invalidSheetNameCharacters.Contains(character) ? ' ' : character)]).Trim().Trim('\'');
        if (cleaned.Length == 0)
            cleaned = "Sheet";
        var name = cleaned.Length > maximumSheetNameLength ? cleaned[..maximumSheetNameLength] : cleaned;
        // HashSet.Add fails when the name is taken, and the next number is tried. For example, a
        // second "Budget" becomes "Budget (2)". The base is cut so that base plus suffix stays
        // within the maximum length.
        for (var number = 2; !sheetNames.Add(name); ++number)
        {
            var suffix = $" ({number})";
            name = (cleaned.Length + suffix.Length > maximumSheetNameLength ? cleaned[..(maximumSheetNameLength - suffix.Length)] : cleaned) + suffix;
        }
        return name;
    }

    /// <summary>
    /// How a value is written: numbers, dates and durations as numbers in their formats, text and entities (underlined)
    /// as shared strings, a fault as an error; null when there is nothing to write.
    /// </summary>
    private static PreparedCell? Prepare(IViewEntryValue value, SharedStrings sharedStrings, Styles styles, TimeZoneInfo timeZone)
    {
        // Text is cut to maximumCellTextLength before it is shared. Entity labels use the
        // underlined variant of the general format.
        PreparedCell Text(string text, bool underlined = false) =>
            new(CellKind.SharedString, sharedStrings.Add(text.Length > maximumCellTextLength ? text[..maximumCellTextLength] : text).ToString(CultureInfo.InvariantCulture), styles.GetBodyStyleIndex(generalFormatCode, underlined));
        // "R" writes a double that reads back as the same value.
        PreparedCell Number(double number, string formatCode) =>
            new(CellKind.Number, number.ToString("R", CultureInfo.InvariantCulture), styles.GetBodyStyleIndex(formatCode, false));
        // A date becomes days since earliestSerialDateTime in the time zone's local time. A date
        // earlier than that, or a non-finite double, misses its arm and falls to the last one,
        // which writes it as text. Longs use the integer format, and decimals use the general
        // format. A boolean is written as 1 or 0. A fault becomes the #VALUE! error.
        return value switch
        {
            ViewEntryNullValue => null,
            ViewEntryLongValue number => new(CellKind.Number, number.Value.ToString(CultureInfo.InvariantCulture), styles.GetBodyStyleIndex(integerFormatCode, false)),
            ViewEntryDecimalValue number => new(CellKind.Number, number.Value.ToString(CultureInfo.InvariantCulture), styles.GetBodyStyleIndex(generalFormatCode, false)),
            ViewEntryDoubleValue number when double.IsFinite(number.Value) => Number(number.Value, generalFormatCode),
            ViewEntryDateTimeValue dateTime when TimeZoneInfo.ConvertTime(dateTime.Value, timeZone).DateTime is var local && local >= earliestSerialDateTime => Number((local - earliestSerialDateTime).TotalDays, dateTimeFormatCode),
            ViewEntryTimeSpanValue duration => Number(duration.Value.TotalDays, durationFormatCode),
            ViewEntryBooleanValue boolean => new(CellKind.Boolean, boolean.Value ? "1" : "0", styles.GetBodyStyleIndex(generalFormatCode, false)),
            ViewEntryEntityValue entity => Text(entity.Label, underlined: true),
            ViewEntryFaultValue => new(CellKind.Error, "#VALUE!", styles.GetBodyStyleIndex(generalFormatCode, false)),
            _ => Text(value.ToText(timeZone))
        };
    }

    /// <summary>
    /// Number cells get no DataType, and a cell without one is read as a number. For example,
    /// column 0 of row 2 is A2.
    /// </summary>
    private static Cell Cell(int columnIndex, uint rowIndex, PreparedCell prepared) => new()
    {
        CellReference = ColumnName(columnIndex) + rowIndex.ToString(CultureInfo.InvariantCulture),
        DataType = prepared.Kind switch
        {
            CellKind.Boolean => CellValues.Boolean,
            CellKind.Error => CellValues.Error,
            CellKind.SharedString => CellValues.SharedString,
            _ => null
        },
        StyleIndex = prepared.StyleIndex,
        CellValue = new CellValue(prepared.Value)
    };

    /// <summary>
    /// The letters of a column: A to Z, then AA, AB and so on.
    /// </summary>
    private static string ColumnName(int columnIndex)
    {
        // Columns are numbered from 1, with no zero digit. Index 27 gives number 28: (28 - 1) % 26
        // = 1 gives B, then (28 - 1) / 26 = 1 gives A, so the name is AB. Index 25 gives Z, and
        // index 26 gives AA.
        var name = string.Empty;
        for (var number = columnIndex + 1; number > 0; number = (number - 1) / 26)
            name = (char)('A' + (number - 1) % 26) + name;
        return name;
    }

    private sealed partial class SharedStrings
    {
        /// <summary>
        /// The index of a text, stored once however many cells use it.
        /// </summary>
        public int Add(string text)
        {
            // Every use is counted for the table's Count attribute. Only first uses add to the
            // list, which gives UniqueCount, and indexes follow the order texts first appear.
            ++ReferenceCount;
            if (!indices.TryGetValue(text, out var index))
            {
                indices[text] = index = texts.Count;
                texts.Add(text);
            }
            return index;
        }

        public void Write(WorkbookPart workbookPart)
        {
            var part = workbookPart.AddNewPart<SharedStringTablePart>();
            // Preserve keeps leading and trailing spaces, which would otherwise be dropped when
            // the text is read.
            part.SharedStringTable = new SharedStringTable(texts.Select(text => new SharedStringItem(new Text(text) { Space = SpaceProcessingModeValues.Preserve })))
            {
                Count = (uint)ReferenceCount,
                UniqueCount = (uint)texts.Count
            };
        }
    }

    private sealed partial class Styles
    {
        /// <summary>
        /// The index of the cell format for a number format, underlined or not.
        /// </summary>
        public uint GetBodyStyleIndex(string formatCode, bool underlined)
        {
            // The general and integer formats map to built-in ids 0 and 3 and need no entry of
            // their own. Each other format gets the next custom id after
            // firstCustomNumberFormatId, in the order it is first asked for.
            if (!numberFormatIds.TryGetValue(formatCode, out var id))
            {
                id = formatCode switch
                {
                    generalFormatCode => 0,
                    integerFormatCode => 3,
                    _ => firstCustomNumberFormatId + (uint)customNumberFormats.Count
                };
                if (id >= firstCustomNumberFormatId)
                    customNumberFormats.Add((id, formatCode));
                numberFormatIds[formatCode] = id;
            }
            if (!bodyStyleIndices.TryGetValue((id, underlined), out var index))
            {
                // Body formats are numbered after HeaderStyleIndex in the order first asked for.
                // Write emits them in that same order after the two fixed formats, so each index
                // finds its format.
                bodyStyleIndices[(id, underlined)] = index = HeaderStyleIndex + 1 + (uint)bodyCellFormats.Count;
                bodyCellFormats.Add((id, underlined));
            }
            return index;
        }

        /// <summary>
        /// Fonts: 0 plain, 1 bold (the header), 2 underlined.
        /// </summary>
        public void Write(WorkbookPart workbookPart)
        {
            var part = workbookPart.AddNewPart<WorkbookStylesPart>();
            var stylesheet = new Stylesheet();
            // NumberingFormats is written only when a custom format exists.
            if (customNumberFormats.Count > 0)
                stylesheet.Append(new NumberingFormats(customNumberFormats.Select(format => new NumberingFormat { NumberFormatId = format.Id, FormatCode = format.FormatCode })) { Count = (uint)customNumberFormats.Count });
            stylesheet.Append(new Fonts(new Font(), new Font(new Bold()), new Font(new Underline())) { Count = 3 });
            // The first two fills are the None and Gray125 patterns that spreadsheet readers
            // expect.
            stylesheet.Append(new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 })) { Count = 2 });
            stylesheet.Append(new Borders(new Border()) { Count = 1 });
            // Format 0 is the default and format 1 is the bold header. The body formats follow,
            // and only underlined ones apply their font.
            stylesheet.Append(new CellFormats(
                new[] { new CellFormat(), new CellFormat { FontId = 1, ApplyFont = true } }
                    .Concat(bodyCellFormats.Select(format => new CellFormat { NumberFormatId = format.Id, ApplyNumberFormat = true, FontId = format.Underlined ? 2u : 0u, ApplyFont = format.Underlined })))
            { Count = (uint)bodyCellFormats.Count + 2 });
            part.Stylesheet = stylesheet;
        }
    }
}
