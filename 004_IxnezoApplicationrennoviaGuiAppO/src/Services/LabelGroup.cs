using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// One group of label rows written to one workbook: its category and parent category names (empty
/// when the mode does not group by them), the rows, and the destination and cell template the
/// export uses for it.
/// </summary>
public class LabelGroup
{
    public LabelGroup(string categoryName, string parentName, IReadOnlyList<LabelRowDto> rows)
    {
        CategoryName = categoryName ?? string.Empty;
        ParentName = parentName ?? string.Empty;
        Rows = rows;
    }

    public string CategoryName { get; }
    public string ParentName { get; }
    public IReadOnlyList<LabelRowDto> Rows { get; }

    /// <summary>Destination path relative to the output root; null lets the export pick a default.</summary>
    public string? DestinationFile { get; set; }

    /// <summary>Label cell template for this group; null uses the configured label template.</summary>
    public string? ResolvedCellTemplate { get; set; }
}
