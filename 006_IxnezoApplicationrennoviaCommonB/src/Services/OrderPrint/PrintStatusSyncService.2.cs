using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Microsoft.Extensions.Logging;

namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

/// <summary>
/// Drains queued print-status writes to the shop, one batch of Unreachable rows, and of rows an
/// earlier run left Pending, per call. Each row
/// ends Succeeded, Failed or back in Unreachable; a thrown or unexpected error never drops a row.
/// </summary>
public class PrintStatusSyncService : IPrintStatusSyncService
{
    // Exponential backoff. 200 ms base doubling each attempt, capped at 5 minutes.
    // After ~11 attempts the cap kicks in and the row is ready to retry every 5 min.
    // Chosen so a flaky network self-heals but a permanently-broken callback does not
    // hammer the WP backend.
    private static readonly TimeSpan BackoffBase = TimeSpan.FromMilliseconds(200);
    /// <summary>
    /// With a 200 ms base the multiplier is capped at 1500 (5 min / 200 ms), so from attempt 11
    /// (2^11 = 2048) every wait is the full 5 minutes.
    /// </summary>
    private static readonly TimeSpan BackoffCap = TimeSpan.FromMinutes(5);
    /// <summary>
    /// A row marked Pending before this time was left so by an earlier run that stopped during
    /// its call, so it is sent again.
    /// </summary>
    private static readonly DateTime RunStarted = DateTime.UtcNow;

    private readonly IPrintStatusWriteQueueRepository _queueRepo;
    private readonly IOrderItemClient _orderItemClient;
    private readonly IOrderItemRepository _orderItemRepo;
    private readonly ILogger<PrintStatusSyncService> _logger;

    public PrintStatusSyncService(
        IPrintStatusWriteQueueRepository queueRepo,
        IOrderItemClient orderItemClient,
        IOrderItemRepository orderItemRepo = null,
        ILogger<PrintStatusSyncService> logger = null)
    {
        _queueRepo = queueRepo ?? throw new ArgumentNullException(nameof(queueRepo));
        _orderItemClient = orderItemClient ?? throw new ArgumentNullException(nameof(orderItemClient));
        // The item repository and logger are optional; a null logger only skips logging, and the
        // item repository is not used in the code shown here.
        _orderItemRepo = orderItemRepo;
        _logger = logger;
    }

    public async Task<IValueResult<PrintStatusSyncReportDto>> DrainAsync(int batchSize = 50, CancellationToken ct = default)
    {
        // Zero or negative batch sizes fall back to the default of 50 instead of reading an empty
        // batch.
        if (batchSize <= 0) batchSize = 50;

        var report = new PrintStatusSyncReportDto();
        var batch = _queueRepo.GetByState(PrintStatusWriteQueueState.Unreachable, batchSize)
            .Concat(_queueRepo.GetByState(PrintStatusWriteQueueState.Pending, batchSize).Where(r => r.Changed < RunStarted))
            .Take(batchSize);

        foreach (var row in batch)
        {
            ct.ThrowIfCancellationRequested();

            // Respect backoff. Rows whose wait window hasn't passed stay
            // Unreachable; a later drain picks them up once it has.
            if (!IsBackoffWindowElapsed(row))
            {
                report.RetriesPending++;
                continue;
            }

            // The row is marked Pending and saved before the network call, so it is not left
            // Unreachable while this call is in flight.
            row.State = PrintStatusWriteQueueState.Pending;
            _queueRepo.Update(row);

            try
            {
                var putDto = new OrderItemUpdateDto
                {
                    PrintStatus = PrintStatusMapper.ToWire(row.TargetStatus),
                };

                // Cancellation passes into the client call, so it can end as an
                // OperationCanceledException that the handler below turns back into Unreachable.
                var putResult = await _orderItemClient.UpdateAsync(row.OrderWpId, row.ItemWpId, putDto, correlationId: null, ct: ct);
                ApplyOutcome(row, putResult, report);
                _queueRepo.Update(row);
            }
            catch (OperationCanceledException)
            {
                // Cancelled mid-flight — leave Unreachable so the next drain picks it up.
                row.State = PrintStatusWriteQueueState.Unreachable;
                _queueRepo.Update(row);
                // Attempts is not incremented on cancellation, so a cancelled drain does not
                // lengthen the row's backoff.
                throw;
            }
            catch (Exception ex)
            {
                // Anything that throws here is treated as transient and the row retries —
                // never quietly drop a queued intent.
                _logger?.LogWarning(ex, "Drain row {Id} threw unexpectedly", row.Id);
                // Counting the attempt here grows the backoff, so a row that keeps throwing is
                // retried with rising delays rather than on every drain.
                row.Attempts++;
                row.LastError = ex.Message;
                row.State = PrintStatusWriteQueueState.Unreachable;
                _queueRepo.Update(row);
                report.RetriesPending++;
            }
        }

        return ValueResult<PrintStatusSyncReportDto>.Success(report);
    }

    private void ApplyOutcome(
        Data.Itfc.Entities.IPrintStatusWriteQueueRow row,
        IValueResult<OrderItemSyncDto> putResult,
        PrintStatusSyncReportDto report)
    {
        if (putResult.IsSuccess)
        {
            row.State = PrintStatusWriteQueueState.Succeeded;
            row.LastError = null;
            report.Drained++;
            return;
        }

        // Only the first error decides the outcome. A failure with no errors gets code 0, which is
        // not transient, so the row is marked Failed.
        var firstError = putResult.Errors.FirstOrDefault();
        var code = firstError?.Code ?? 0;
        var message = firstError?.Message ?? "unknown error";

        // Attempts counts only failed tries; a success leaves it unchanged.
        row.Attempts++;
        row.LastError = message;

        if (IsTransient(code))
        {
            // Stay queued. The next tick picks it up after the backoff window.
            row.State = PrintStatusWriteQueueState.Unreachable;
            report.RetriesPending++;
            return;
        }

        // Terminal — retrying against the same backend won't fix it.
        row.State = PrintStatusWriteQueueState.Failed;
        report.Failed.Add(new PrintStatusSyncFailureDto
        {
            QueueRowId = row.Id,
            OrderItemId = row.OrderItemId,
            OrderWpId = row.OrderWpId,
            ItemWpId = row.ItemWpId,
            TargetStatus = row.TargetStatus,
            LastError = message,
            Attempts = row.Attempts,
        });
    }

    /// <summary>
    /// Only these three domain codes are retried; every other code, including 0, is terminal.
    /// </summary>
    private static bool IsTransient(int domainCode)
        => domainCode == 5500
        || domainCode == 5503
        || domainCode == 5429;

    private static bool IsBackoffWindowElapsed(Data.Itfc.Entities.IPrintStatusWriteQueueRow row)
    {
        // Rows with no failed attempts run at once, whatever their timestamps.
        if (row.Attempts == 0) return true; // first attempt, no wait

        // 2^attempts * base, capped at 5 min. The last attempt is taken from Changed,
        // falling back to Enqueued.
        var waitMultiplier = Math.Min(1L << Math.Min(row.Attempts, 32), BackoffCap.Ticks / BackoffBase.Ticks);
        var waitTicks = Math.Min(BackoffBase.Ticks * waitMultiplier, BackoffCap.Ticks);
        var waitWindow = TimeSpan.FromTicks(waitTicks);

        // The window is measured from the last change, or from enqueue time if the row was never
        // changed. Both are compared with UtcNow, so they must be UTC.
        var lastAttempt = row.Changed ?? row.Enqueued;
        return DateTime.UtcNow >= lastAttempt + waitWindow;
    }
}
