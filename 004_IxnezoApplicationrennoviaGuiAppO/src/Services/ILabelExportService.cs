using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

public enum LabelGroupMode
{
    AllInOne,
    ByProductCategoryParent,
    ByProductCategory,
}

public interface ILabelExportService
{
    Task<IValueResult<LabelExportReportDto>> ExportAsync(IReadOnlyList<LabelRowDto> rows, string? destinationPath = null, CancellationToken ct = default);
    /// <summary>
    /// Splits rows into one export per group according to mode and reports the results as a batch.
    /// </summary>
    Task<IValueResult<LabelExportBatchReportDto>> ExportGroupedAsync(IReadOnlyList<LabelRowDto> rows, LabelGroupMode mode, string destinationTemplate, CancellationToken ct = default);
}
