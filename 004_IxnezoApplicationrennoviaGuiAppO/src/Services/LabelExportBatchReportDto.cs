/*
 * Collects the per-file reports of one multi-group label export and sums their label and page
 * counts.
 */
using System.Collections.Generic;
using System.Linq;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Aggregates one <see cref="LabelExportReportDto"/> per output file written by the
/// multi-group export command.
/// </summary>
public class LabelExportBatchReportDto : IDto
{
    /// <summary>Grouping mode the export ran under.</summary>
    public LabelGroupMode Mode { get; set; }

    /// <summary>Per-file results.</summary>
    public List<LabelExportReportDto> Reports { get; } = new();

    /// <summary>
    /// Both totals are recomputed on every read by summing Reports, and are zero when it is empty.
    /// </summary>
    public int TotalLabelCount => Reports.Sum(r => r.LabelCount);

    public int TotalPageCount => Reports.Sum(r => r.PageCount);
}
