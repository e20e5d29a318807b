using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Success/failure record of one label workbook export.
/// </summary>
public class LabelExportReportDto : IDto
{
    /// <summary>
    /// The number of collapsed (OrderNo, ProdCat) labels, set even when writing fails.
    /// </summary>
    public int LabelCount { get; set; }
    public int PageCount { get; set; }
    public string OutputPath { get; set; } = string.Empty;
    /// <summary>
    /// Empty on success; each entry is prefixed with the output path.
    /// </summary>
    public List<string> Errors { get; } = new();
}
