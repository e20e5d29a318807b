using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Extensions.Logging;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Writes a DataTable into an .xlsx workbook laid out as a page of labels for
/// A4 printing: one cell per label, cells flow across columns and wrap to the
/// next row of labels. Inline strings keep the file self-contained, avoiding
/// the shared-string table and being usable directly with the Open XML SDK.
/// </summary>
public class ExcelLabelGenerator
{
    /// <summary>
    /// This is an index into the CellFormats built by CreateStylesheet. Format 1 uses border 1
    /// (thin on all sides) and the default font.
    /// </summary>
    private const int BORDER_STYLE_ID = 1;
    private const int STYLE_NORMAL = 0;
    /// <summary>
    /// This is both the smallest font size given its own font and the first cell-format index for
    /// the size formats. The five earlier fonts and eight earlier formats must not change, or these
    /// indexes shift.
    /// </summary>
    private const int STYLE_FONT_SIZE_START = 8; // Starting font size ID (after bold, italic, underline)

    private readonly string _labelTemplate;
    private readonly ILogger<ExcelLabelGenerator>? _logger;

    /// <param name="labelTemplate">
    /// Per-row template using <c>{ColumnName}</c> placeholders. When empty,
    /// each label becomes the row's column-name/value pairs.
    /// </param>
    /// <param name="logger">Optional logger.</param>
    public ExcelLabelGenerator(string labelTemplate, ILogger<ExcelLabelGenerator>? logger = null)
    {
        _labelTemplate = labelTemplate ?? throw new ArgumentNullException(nameof(labelTemplate));
        _logger = logger;
    }

    /// <summary>
    /// Parameterless constructor: labels fall back to column-name/value pairs.
    /// </summary>
    public ExcelLabelGenerator()
    {
        _labelTemplate = string.Empty;
    }

    /// <summary>
    /// Generates the label sheet and saves it to <paramref name="outputPath"/>.
    /// </summary>
    /// <param name="data">Rows to place on labels.</param>
    /// <param name="outputPath">Destination .xlsx path; parent directories are created if missing.</param>
    /// <param name="columnsPerPage">Labels across each page.</param>
    /// <param name="rowsPerPage">Labels down each page.</param>
    /// <param name="labelWidthPt">Width of each label in points (A4: 2 cols × 200pt = 400pt ≈ 14cm).</param>
    /// <param name="labelHeightPt">Height of each label in points (A4: 3 rows × 120pt = 360pt ≈ 12.7cm).</param>
    /// <returns>Number of A4 pages the sheet spans.</returns>
    public int GenerateLabels(DataTable data, string outputPath, int columnsPerPage, int rowsPerPage, double labelWidthPt = 200, double labelHeightPt = 120)
    {
        // A null or empty table is rejected before any file is created, so a failed call leaves
        // nothing on disk.
        if (data == null || data.Rows.Count == 0)
        {
            throw new ArgumentException("Data table cannot be null or empty");
        }

        if (columnsPerPage <= 0 || rowsPerPage <= 0)
        {
            throw new ArgumentException("Columns and rows per page must be greater than zero");
        }

        if (string.IsNullOrWhiteSpace(outputPath))
        {
            throw new ArgumentException("outputPath is required", nameof(outputPath));
        }

        string outputDir = Path.GetDirectoryName(outputPath);
        // A bare file name has no directory part. GetDirectoryName then returns empty, and the
        // file goes to the current directory.
        if (!string.IsNullOrEmpty(outputDir) && !Directory.Exists(outputDir))
        {
            Directory.CreateDirectory(outputDir);
        }

        using SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(outputPath, SpreadsheetDocumentType.Workbook);

        WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
        workbookPart.Workbook = new Workbook();

        // Add styles to the workbook
        WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
        stylesPart.Stylesheet = CreateStylesheet();
        stylesPart.Stylesheet.Save();

        WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
        worksheetPart.Worksheet = new Worksheet(new SheetData());

        Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
        Sheet sheet = new Sheet
        {
            Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
            SheetId = 1,
            Name = "Labels",
        };
        sheets.Append(sheet);

        SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

        // Setup page for A4 printing
        PageSetup pageSetup = new PageSetup
        {
            PaperSize = 9, // 9 = A4
            Orientation = OrientationValues.Portrait,
            FitToWidth = 1,
            FitToHeight = 0
        };

        PageMargins pageMargins = new PageMargins
        {
            Top = 0.75,
            Bottom = 0.75,
            Left = 0.7,
            Right = 0.7,
            Header = 0.3,
            Footer = 0.3
        };

        // These are appended after SheetData, and the schema wants pageMargins before pageSetup.
        // Inserting Columns before SheetData later keeps this order valid.
        worksheetPart.Worksheet.AppendChild(pageMargins);
        worksheetPart.Worksheet.AppendChild(pageSetup);

        // Set column widths
        Columns columns = new Columns();
        // For example, the default 200pt gives a column width of about 28.6. This is only a rough
        // conversion, so printed labels will not exactly match labelWidthPt.
        double columnWidth = labelWidthPt / 7.0; // Approximate conversion from points to Excel column width
        for (int i = 1; i <= columnsPerPage; i++)
        {
            columns.Append(new Column
            {
                Min = (uint)i,
                Max = (uint)i,
                Width = columnWidth,
                CustomWidth = true
            });
        }

        // Columns must come before SheetData in the worksheet. Appending them instead would put
        // them after the page setup and margins, in an order the schema does not allow.
        worksheetPart.Worksheet.InsertBefore(columns, sheetData);

        // Create rows for each label
        Dictionary<uint, Row> rows = new Dictionary<uint, Row>();

        // Process each data row to create labels
        for (int i = 0; i < data.Rows.Count; i++)
        {
            // Column numbers are 1-based for ColumnIndexToLetters. i=0 gives column A, and
            // i=columnsPerPage goes back to A on the next label row.
            int columnIndex = (i % columnsPerPage) + 1;
            // Labels are counted by page. i / columnsPerPage is the label row over the whole
            // sheet, and the modulo keeps it within the page.
            int rowInPage = (i / columnsPerPage) % rowsPerPage;
            // Labels fill a page left to right, then top to bottom, and the next page starts
            // directly below with no gap rows. Example with 2 across and 3 down: i=7 gives column
            // 2, page 1, row in page 0, so sheet row 3*1+0+1 = 4.
            uint rowIndex = (uint)((i / columnsPerPage / rowsPerPage * rowsPerPage) + rowInPage + 1);

            // Create row if it doesn't exist
            if (!rows.TryGetValue(rowIndex, out Row? row))
            {
                row = new Row
                {
                    RowIndex = rowIndex,
                    Height = labelHeightPt,
                    CustomHeight = true
                };
                rows[rowIndex] = row;
            }

            // Create cell for label
            string columnLetter = ColumnIndexToLetters(columnIndex);

            // Get text with formatting applied
            string labelText = GenerateLabelContent(data.Rows[i]);

            // Create cell with inline string for formatted text
            Cell cell = CreateCell(columnLetter, rowIndex, labelText, styleIndex: BORDER_STYLE_ID);
            row.Append(cell);
        }

        // Add all rows to sheet data in order
        foreach (Row r in rows.Values.OrderBy(r => r.RowIndex?.Value ?? 0))
        {
            sheetData?.Append(r);
        }

        // Finalize
        worksheetPart.Worksheet.Save();
        workbookPart.Workbook.Save();

        int labelsPerPage = columnsPerPage * rowsPerPage;
        // This is rounded up so that a partly filled last page still counts. For example, 7 rows
        // on a 2×3 page gives ceil(7/6) = 2 pages.
        int totalPages = (int)Math.Ceiling(data.Rows.Count / (double)labelsPerPage);

        _logger?.LogInformation(
            "ExcelLabelGenerator wrote {Labels} labels across {Pages} A4 pages to {Path}",
            data.Rows.Count, totalPages, outputPath);

        return totalPages;
    }

    private static readonly System.Text.RegularExpressions.Regex TemplatePattern =
        new System.Text.RegularExpressions.Regex(@"\{([^{}]+)\}", System.Text.RegularExpressions.RegexOptions.Compiled);

    private static readonly System.Text.RegularExpressions.Regex BoldPattern =
        new System.Text.RegularExpressions.Regex(@"\*\*(.+?)\*\*", System.Text.RegularExpressions.RegexOptions.Compiled);

    // Underscores inside a word, as in snake_case names and e-mail addresses, are not markers.
    private static readonly System.Text.RegularExpressions.Regex ItalicPattern =
        new System.Text.RegularExpressions.Regex(@"(?<!\w)__(.+?)__(?!\w)", System.Text.RegularExpressions.RegexOptions.Compiled);

    private static readonly System.Text.RegularExpressions.Regex UnderlinePattern =
        new System.Text.RegularExpressions.Regex(@"(?<!\w)_(.+?)_(?!\w)", System.Text.RegularExpressions.RegexOptions.Compiled);

    private static readonly System.Text.RegularExpressions.Regex FontSizePattern =
        new System.Text.RegularExpressions.Regex(@"\^\^(\d+)\^(.*?)\^\^", System.Text.RegularExpressions.RegexOptions.Compiled);

    private class TextStyle
    {
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderlined { get; set; }
        public bool HasFormatting => IsBold || IsItalic || IsUnderlined;
    }

    /// <summary>
    /// This removes the bold, italic and underline markers from text and reports which ones were
    /// present. The style covers the whole run, not only the marked part: "a **b** c" becomes "a b
    /// c", all in bold.
    /// </summary>
    private TextStyle ParseTextStyle(ref string text)
    {
        TextStyle style = new TextStyle();

        // Keep processing until no more formatting tags are found
        bool foundTag;
        // The loop repeats until nothing changes, so nested markers such as "**__x__**" are
        // removed in full. Each pass shortens the text, so the loop always ends.
        do
        {
            foundTag = false;

            // Check for bold pattern: **text**
            if (BoldPattern.IsMatch(text))
            {
                style.IsBold = true;
                string newText = BoldPattern.Replace(text, "$1");
                if (newText != text)
                {
                    text = newText;
                    foundTag = true;
                }
            }

            // Check for italic pattern: __text__
            if (ItalicPattern.IsMatch(text))
            {
                style.IsItalic = true;
                string newText = ItalicPattern.Replace(text, "$1");
                if (newText != text)
                {
                    text = newText;
                    foundTag = true;
                }
            }

            // Check for underline pattern: _text_
            if (UnderlinePattern.IsMatch(text))
            {
                style.IsUnderlined = true;
                string newText = UnderlinePattern.Replace(text, "$1");
                if (newText != text)
                {
                    text = newText;
                    foundTag = true;
                }
            }

        } while (foundTag);

        return style;
    }

    private Cell CreateCell(string columnName, uint rowIndex, string text, uint? styleIndex = null)
    {
        var cell = new Cell
        {
            CellReference = $"{columnName}{rowIndex}",
            DataType = CellValues.InlineString,
            StyleIndex = styleIndex ?? STYLE_NORMAL
        };

        InlineString inlineString = new InlineString();

        // Split text by newlines and process each line
        string[] lines = text.Split('\n');

        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            string line = lines[lineIndex];

            // Add line break element between lines (not before first line)
            if (lineIndex > 0)
            {
                // A line break is written as a run that holds "\n", with Space=Preserve. Without
                // Preserve the newline would be treated as whitespace and removed, and the label
                // lines would run together.
                Run breakRun = new Run();
                Text breakText = new Text("\n") { Space = SpaceProcessingModeValues.Preserve };
                breakRun.AppendChild(breakText);
                inlineString.AppendChild(breakRun);
            }

            // Parse formatting in the line
            string remainingText = line;

            // "^^size^text^^" markers are taken one at a time from left to right. Text before each
            // marker becomes its own run, and removing everything up to the end of the match makes
            // sure the loop ends.
            while (FontSizePattern.IsMatch(remainingText))
            {
                System.Text.RegularExpressions.Match fontSizeMatch = FontSizePattern.Match(remainingText);

                // Add text before font size tag
                if (fontSizeMatch.Index > 0)
                {
                    string textBefore = remainingText.Substring(0, fontSizeMatch.Index);
                    TextStyle styleBefore = ParseTextStyle(ref textBefore);
                    AddFormattedRun(inlineString, textBefore, styleBefore);
                }

                // Parse font size
                if (int.TryParse(fontSizeMatch.Groups[1].Value, out int fontSize))
                {
                    // Parse the text inside font size tags
                    string fontSizeText = fontSizeMatch.Groups[2].Value;
                    ExcelLabelGenerator.TextStyle fontSizeStyle = ParseTextStyle(ref fontSizeText);

                    // Create run with specific font size
                    Run run = new Run();
                    RunProperties runProperties = new RunProperties();

                    // Apply font size
                    runProperties.AppendChild(new FontSize() { Val = fontSize });

                    if (fontSizeStyle.IsBold)
                    {
                        runProperties.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Bold());
                    }

                    if (fontSizeStyle.IsItalic)
                    {
                        runProperties.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Italic());
                    }

                    if (fontSizeStyle.IsUnderlined)
                    {
                        runProperties.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Underline() { Val = UnderlineValues.Single });
                    }

                    run.AppendChild(runProperties);

                    Text textElement = new Text(fontSizeText) { Space = SpaceProcessingModeValues.Preserve };
                    run.AppendChild(textElement);

                    inlineString.AppendChild(run);
                }

                // Continue with remaining text after font size tag
                remainingText = remainingText.Substring(fontSizeMatch.Index + fontSizeMatch.Length);
            }

            // Add remaining text if any
            if (!string.IsNullOrEmpty(remainingText))
            {
                TextStyle style = ParseTextStyle(ref remainingText);
                AddFormattedRun(inlineString, remainingText, style);
            }
        }

        cell.AppendChild(inlineString);

        return cell;
    }

    private void AddFormattedRun(InlineString inlineString, string text, TextStyle style)
    {
        // Empty runs are skipped, so markers with nothing inside and empty text before a marker
        // add no elements.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        Run run = new Run();

        // RunProperties is added only when needed. Plain text stays a bare run and takes the
        // cell's font.
        if (style.HasFormatting)
        {
            RunProperties runProperties = new RunProperties();
            if (style.IsBold)
            {
                runProperties.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Bold());
            }
            if (style.IsItalic)
            {
                runProperties.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Italic());
            }
            if (style.IsUnderlined)
            {
                runProperties.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Underline() { Val = UnderlineValues.Single });
            }
            run.AppendChild(runProperties);
        }

        Text textElement = new Text(text) { Space = SpaceProcessingModeValues.Preserve };
        run.AppendChild(textElement);

        inlineString.AppendChild(run);
    }

    // Create stylesheet with formatting options
    private Stylesheet CreateStylesheet()
    {
        Stylesheet stylesheet = new Stylesheet();

        // Fonts
        Fonts fonts = new Fonts();

        // Font 0: Normal font (default)
        Font normalFont = new Font();
        normalFont.AppendChild(new FontSize() { Val = 11 });
        fonts.Append(normalFont);

        // Font 1: Bold font
        Font boldFont = new Font();
        boldFont.AppendChild(new FontSize() { Val = 11 });
        boldFont.Append(new DocumentFormat.OpenXml.Spreadsheet.Bold());
        fonts.Append(boldFont);

        // Font 2: Italic font
        Font italicFont = new Font();
        italicFont.AppendChild(new FontSize() { Val = 11 });
        italicFont.Append(new DocumentFormat.OpenXml.Spreadsheet.Italic());
        fonts.Append(italicFont);

        // Font 3: Underline font
        Font underlineFont = new Font();
        underlineFont.AppendChild(new FontSize() { Val = 11 });
        underlineFont.Append(new DocumentFormat.OpenXml.Spreadsheet.Underline() { Val = UnderlineValues.Single });
        fonts.Append(underlineFont);

        // Additional fonts for font sizes 8-72
        for (int fontSize = STYLE_FONT_SIZE_START; fontSize <= 72; fontSize++)
        {
            Font font = new Font();
            font.AppendChild(new FontSize() { Val = fontSize });
            fonts.Append(font);
        }

        // The Count values are set from the children actually added, so they stay correct if
        // entries are added or removed.
        fonts.Count = (uint)fonts.ChildElements.Count;

        // Fills
        Fills fills = new Fills();

        // Fill 0: No fill (default)
        Fill noFill = new Fill { PatternFill = new PatternFill { PatternType = PatternValues.None } };
        fills.Append(noFill);

        // Fill 1: Gray125 pattern (required by Excel)
        Fill gray125Fill = new Fill { PatternFill = new PatternFill { PatternType = PatternValues.Gray125 } };
        fills.Append(gray125Fill);

        fills.Count = (uint)fills.ChildElements.Count;

        // Borders
        Borders borders = new Borders();

        // Border 0: No border (default)
        Border noBorder = new Border();
        borders.Append(noBorder);

        // Border 1: Thin border for all sides
        Border thinBorder = new Border();
        LeftBorder leftBorder = new LeftBorder { Style = BorderStyleValues.Thin };
        leftBorder.Append(new Color { Auto = true });
        thinBorder.Append(leftBorder);

        RightBorder rightBorder = new RightBorder { Style = BorderStyleValues.Thin };
        rightBorder.Append(new Color { Auto = true });
        thinBorder.Append(rightBorder);

        TopBorder topBorder = new TopBorder { Style = BorderStyleValues.Thin };
        topBorder.Append(new Color { Auto = true });
        thinBorder.Append(topBorder);

        BottomBorder bottomBorder = new BottomBorder { Style = BorderStyleValues.Thin };
        bottomBorder.Append(new Color { Auto = true });
        thinBorder.Append(bottomBorder);

        thinBorder.Append(new DiagonalBorder());

        borders.Append(thinBorder);

        borders.Count = (uint)borders.ChildElements.Count;

        // CellFormats
        CellFormats cellFormats = new CellFormats();

        // CellFormat 0: Normal formatting (default)
        CellFormat normalCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 0,
            FillId = 0,
            BorderId = 0,
            FormatId = 0,
            ApplyAlignment = true
        };
        normalCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(normalCellFormat);

        // CellFormat 1: Cell border formatting
        CellFormat borderCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 0,
            FillId = 0,
            BorderId = 1,
            FormatId = 0,
            ApplyBorder = true,
            ApplyAlignment = true
        };
        borderCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(borderCellFormat);

        // CellFormat 2: Bold formatting
        CellFormat boldCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 1,
            FillId = 0,
            BorderId = 0,
            FormatId = 0,
            ApplyFont = true,
            ApplyAlignment = true
        };
        boldCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(boldCellFormat);

        // CellFormat 3: Italic formatting
        CellFormat italicCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 2,
            FillId = 0,
            BorderId = 0,
            FormatId = 0,
            ApplyFont = true,
            ApplyAlignment = true
        };
        italicCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(italicCellFormat);

        // CellFormat 4: Underline formatting
        CellFormat underlineCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 3,
            FillId = 0,
            BorderId = 0,
            FormatId = 0,
            ApplyFont = true,
            ApplyAlignment = true
        };
        underlineCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(underlineCellFormat);

        // CellFormat 5: Border + Bold
        CellFormat borderBoldCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 1,
            FillId = 0,
            BorderId = 1,
            FormatId = 0,
            ApplyFont = true,
            ApplyBorder = true,
            ApplyAlignment = true
        };
        borderBoldCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(borderBoldCellFormat);

        // CellFormat 6: Border + Italic
        CellFormat borderItalicCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 2,
            FillId = 0,
            BorderId = 1,
            FormatId = 0,
            ApplyFont = true,
            ApplyBorder = true,
            ApplyAlignment = true
        };
        borderItalicCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(borderItalicCellFormat);

        // CellFormat 7: Border + Underline
        CellFormat borderUnderlineCellFormat = new CellFormat()
        {
            NumberFormatId = 0,
            FontId = 3,
            FillId = 0,
            BorderId = 1,
            FormatId = 0,
            ApplyFont = true,
            ApplyBorder = true,
            ApplyAlignment = true
        };
        borderUnderlineCellFormat.AppendChild(CreateAlignment());
        cellFormats.Append(borderUnderlineCellFormat);

        // CellFormats for font sizes 8-72 (starting at index 8)
        for (int fontSize = STYLE_FONT_SIZE_START; fontSize <= 72; fontSize++)
        {
            // Fonts 0–3 are normal, bold, italic and underline, so the size fonts start at 4. Size
            // 8 maps to font 4 and size 72 to font 68.
            int fontId = 4 + (fontSize - STYLE_FONT_SIZE_START);
            CellFormat fontSizeCellFormat = new CellFormat()
            {
                NumberFormatId = 0,
                FontId = (uint)fontId,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyFont = true,
                ApplyAlignment = true
            };
            fontSizeCellFormat.AppendChild(CreateAlignment());
            cellFormats.Append(fontSizeCellFormat);

            // CellFormat for font sizes with border
            CellFormat fontSizeBorderCellFormat = new CellFormat()
            {
                NumberFormatId = 0,
                FontId = (uint)fontId,
                FillId = 0,
                BorderId = 1,
                FormatId = 0,
                ApplyFont = true,
                ApplyBorder = true,
                ApplyAlignment = true
            };
            fontSizeBorderCellFormat.AppendChild(CreateAlignment());
            cellFormats.Append(fontSizeBorderCellFormat);
        }

        cellFormats.Count = (uint)cellFormats.ChildElements.Count;

        stylesheet.Append(fonts);
        stylesheet.Append(fills);
        stylesheet.Append(borders);
        stylesheet.Append(cellFormats);

        return stylesheet;
    }

    private string GenerateLabelContent(DataRow dataRow)
    {
        // With no template, each label lists every column as "Name: value", one per line, in
        // column order. DBNull values show as an empty string.
        if (string.IsNullOrEmpty(_labelTemplate))
        {
            // Generate simple text from all columns
            var values = dataRow.Table.Columns
                .Cast<DataColumn>()
                .Select(col => $"{col.ColumnName}: {dataRow[col.ColumnName]}")
                .ToList();

            return string.Join("\n", values);
        }
        else
        {
            // Use template with placeholders
            return TemplatePattern.Replace(_labelTemplate, match =>
            {
                var columnName = match.Groups[1].Value;
                if (dataRow.Table.Columns.Contains(columnName))
                {
                    var value = dataRow[columnName];
                    return value == DBNull.Value ? string.Empty : value?.ToString() ?? string.Empty;
                }

                return match.Value;
            });
        }
    }

    /// <summary>
    /// Converts a 1-based index to column letters: 1→A, 26→Z, 27→AA. Subtracting one before each
    /// step handles the lack of a zero digit. An index of 0 or less returns an empty string.
    /// </summary>
    private static string ColumnIndexToLetters(int columnIndex)
    {
        string result = string.Empty;

        while (columnIndex > 0)
        {
            int mod = (columnIndex - 1) % 26;
            char letter = (char)(65 + mod);
            result = letter + result;
            columnIndex = (columnIndex - 1) / 26;
        }

        return result;
    }

    /// <summary>
    /// Every cell format uses this alignment, so label text wraps, is vertically centred and is
    /// indented one step from the left border.
    /// </summary>
    internal static Alignment CreateAlignment()
    {
        return new Alignment
        {
            Vertical = VerticalAlignmentValues.Center,
            Horizontal = HorizontalAlignmentValues.Left,
            WrapText = true,
            Indent = 1,
            JustifyLastLine = false
        };
    }
}
