using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>
/// Outbound print-status sync from the printing PC to the shop through a
/// persistent queue.
/// </summary>
public interface IPrintStatusSyncService
{
    /// <summary>
    /// Drains up to <paramref name="batchSize"/> queued rows and returns a report.
    /// </summary>
    Task<IValueResult<PrintStatusSyncReportDto>> DrainAsync(int batchSize = 50, CancellationToken ct = default);

    /// <summary>
    /// Enqueue a <paramref name="target"/> status for the order item.
    /// </summary>
    IValueResult<ValueDto<long>> Enqueue(long orderItemId, long orderWpId, long itemWpId, PrintStatusEnum target, string source);

    /// <summary>
    /// Force "Retry" on a specific row.
    /// </summary>
    IResult Retry(long queueRowId);
}
