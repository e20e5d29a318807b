using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Aggregate of every per-group export report the GUI consumes.
/// </summary>
public class LabelExportBatchReportDto : IDto
{
    /// <summary>
    /// The grouping mode the batch was split by.
    /// </summary>
    public LabelGroupMode Mode { get; set; }
    public List<LabelExportReportDto> Reports { get; } = new();
    /// <summary>
    /// Totals are recomputed on each read. Failed reports add their label count but a page count of
    /// 0 unless it was set.
    /// </summary>
    public int TotalLabelCount => Reports.Sum(r => r.LabelCount);
    public int TotalPageCount => Reports.Sum(r => r.PageCount);
}
