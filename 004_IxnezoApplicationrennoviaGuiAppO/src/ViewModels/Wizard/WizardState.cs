using System.Collections.Generic;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// State shared across the wizard steps. Step 5 builds its label rows
/// from <see cref="MapRawRows"/>.
/// </summary>
public class WizardState
{
    public BatchStageReportDto? StageReport { get; set; }

    public List<long> SelectedOrderIds { get; } = new();
    public List<long> SelectedItemIds { get; } = new();
    /// <summary>
    /// This is keyed by the same id as WizardMapRow.ItemId, which is how the label builder finds
    /// live quantities.
    /// </summary>
    public Dictionary<long, OrderItemSyncDto> LiveItemsByLocalId { get; } = new();

    public List<WizardMapRow> MapRawRows { get; } = new();

    /// <summary>
    /// Step 5 label export result (first report of the exported batch).
    /// Null until Step 5 successfully generates labels, and reset when
    /// labels are skipped.
    /// </summary>
    public LabelExportReportDto? LastLabelExport { get; set; }
}

public class WizardMapRow
{
    public long ItemId { get; set; }
    public long OrderId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    public string ProductName { get; set; } = string.Empty;
    public string Stem { get; set; } = string.Empty;
    public string ResolvedPath { get; set; } = string.Empty;
    public PrintRawMatchState State { get; set; }
    public string Variant { get; set; } = string.Empty;
}
