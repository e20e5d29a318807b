/*
 * Resends queued print-status changes to the order-item client in batches and records each row's
 * outcome on the row itself. DrainAsync fetches up to batchSize Pending rows, and rows an earlier run
 * left InFlight, and skips those still inside their backoff window. It marks each remaining row
 * InFlight and persists it, sends a PUT
 * carrying only the mapped print status, then lets ApplyOutcome set the row's next state before
 * persisting it again. The row's Attempts and its Changed or Enqueued timestamp drive the backoff.
 * Every outcome is tallied in one report, which is returned as a success even when rows fail.
 */
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

/// <summary>
/// Drains the print-status write queue against the order-item receiver.
/// Pending rows are re-driven here.
/// </summary>
/// <remarks>
/// **Status semantics** (queue table):
/// <list type="bullet">
///   <item><description><see cref="PrintStatusWriteQueueState.Pending"/> — written, not
///     yet attempted. <see cref="DrainAsync"/> picks these up.</description></item>
///   <item><description><see cref="PrintStatusWriteQueueState.InFlight"/> — claimed by
///     a sweep while the PUT is under way.</description></item>
///   <item><description><see cref="PrintStatusWriteQueueState.Succeeded"/> — receiver
///     accepted the update.</description></item>
///   <item><description><see cref="PrintStatusWriteQueueState.Failed"/> — the receiver
///     returned a non-transient error. Manual operator pass needed.</description></item>
/// </list>
/// </remarks>
public class PrintStatusSyncService : IPrintStatusSyncService
{
    /// <summary>
    /// The backoff grows as BackoffBase times 2^Attempts and never exceeds BackoffCap; the cap
    /// equals 1500 base steps (300000 ms / 200 ms).
    /// </summary>
    private static readonly TimeSpan BackoffBase = TimeSpan.FromMilliseconds(200);
    private static readonly TimeSpan BackoffCap  = TimeSpan.FromMinutes(5);
    /// <summary>
    /// A row marked InFlight before this time was left so by an earlier run that stopped during
    /// its PUT, so no drain of this run holds it and it is sent again.
    /// </summary>
    private static readonly DateTime RunStarted = DateTime.UtcNow;

    private readonly IPrintStatusWriteQueueRepository _queueRepo;
    private readonly IOrderItemClient                 _orderItemClient;
    private readonly IOrderItemRepository?            _orderItemRepo;
    private readonly ILogger<PrintStatusSyncService>? _logger;

    /// <summary>Constructs the service. <paramref name="orderItemRepo"/> is optional;
    /// the queue carries (OrderWpId, ItemWpId) pairs and never needs the local row at
    /// drain time.</summary>
    public PrintStatusSyncService(
        IPrintStatusWriteQueueRepository    queueRepo,
        IOrderItemClient                    orderItemClient,
        IOrderItemRepository?               orderItemRepo = null,
        ILogger<PrintStatusSyncService>?    logger        = null)
    {
        // The queue repository and client are required, while the logger may be null, so every log
        // call is written with ?. and is skipped when no logger is given.
        _queueRepo       = queueRepo        ?? throw new ArgumentNullException(nameof(queueRepo));
        _orderItemClient = orderItemClient  ?? throw new ArgumentNullException(nameof(orderItemClient));
        _orderItemRepo   = orderItemRepo;
        _logger          = logger;
    }

    /// <inheritdoc />
    public async Task<IValueResult<PrintStatusSyncReportDto>> DrainAsync(int batchSize = 50, CancellationToken ct = default)
    {
        // A zero or negative batch size falls back to the default of 50 rather than failing.
        if (batchSize <= 0) batchSize = 50;

        var report = new PrintStatusSyncReportDto();

        // Pull a batch of pending rows, together with rows an earlier run left InFlight.
        var pending = _queueRepo.GetByState(PrintStatusWriteQueueState.Pending, batchSize)
            .Concat(_queueRepo.GetByState(PrintStatusWriteQueueState.InFlight, batchSize).Where(r => r.Changed < RunStarted))
            .Take(batchSize);
        foreach (var row in pending)
        {
            // Cancellation is checked before each row, so rows not yet reached keep their Pending
            // state untouched.
            ct.ThrowIfCancellationRequested();

            // Rows still cooling down are counted as RetriesPending but are neither updated nor
            // charged an attempt.
            if (!IsBackoffWindowElapsed(row))
            {
                report.RetriesPending++;
                continue;
            }

            // Mark InFlight before the call so a concurrent drain doesn't double-send.
            row.State = PrintStatusWriteQueueState.InFlight;
            _queueRepo.Update(row);

            try
            {
                // Only PrintStatus is set on the update; the row's TargetStatus is converted to
                // its wire form by PrintStatusMapper.
                var wireUpdate = new OrderItemUpdateDto
                {
                    PrintStatus = PrintStatusMapper.ToWire(row.TargetStatus),
                };

                var putResult = await _orderItemClient.UpdateAsync(row.OrderWpId, row.ItemWpId, wireUpdate, ifMatch: null, ct);

                // ApplyOutcome only changes the in-memory row and report; this second Update
                // persists the new state, Attempts and LastError in one write.
                ApplyOutcome(row, putResult, report);
                _queueRepo.Update(row);
            }
            catch (OperationCanceledException)
            {
                // Roll the row back to Pending so a future drain picks it up cleanly.
                row.State = PrintStatusWriteQueueState.Pending;
                _queueRepo.Update(row);
                // Rethrowing ends the whole drain, and rows after this one are not touched and
                // stay Pending.
                throw;
            }
            catch (Exception ex)
            {
                // Defensive: client/registry should not throw, but if they do we don't
                // want one bad row killing the whole batch. Record + move on.
                _logger?.LogWarning(ex, "Drain row {Id} threw unexpectedly", row.Id);
                // Counting the exception as an attempt makes the next drain wait out a longer
                // backoff window, the same as a failed PUT does.
                row.Attempts++;
                row.LastError = ex.Message;
                // Keep it Pending so the next drain gives it another shot after backoff.
                row.State = PrintStatusWriteQueueState.Pending;
                _queueRepo.Update(row);
                report.RetriesPending++;
            }
        }

        // Per-row failures never fail the call; they appear only as counters and Failed entries in
        // the report.
        return ValueResult<PrintStatusSyncReportDto>.Success(report);
    }

    /// <inheritdoc />
    public IValueResult<ValueDto<long>> Enqueue(long orderItemId, long orderWpId, long itemWpId, PrintStatusEnum target, string source)
    {
        try
        {
            long id = _queueRepo.Add(new PrintStatusWriteQueueRow
            {
                OrderItemId  = orderItemId,
                OrderWpId    = orderWpId,
                ItemWpId     = itemWpId,
                TargetStatus = target,
                Source       = source,
                Enqueued     = DateTime.UtcNow,
                State        = PrintStatusWriteQueueState.Pending,
            });
            return ValueResult<ValueDto<long>>.Success(new ValueDto<long>(id));
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Enqueue for OrderItem {Id} failed", orderItemId);
            return ValueResult<ValueDto<long>>.Failure(ex);
        }
    }

    /// <inheritdoc />
    public IResult Retry(long queueRowId)
    {
        var row = _queueRepo.Get(queueRowId);
        if (row is null)
        {
            return Result.Failure([new Error($"Queue row {queueRowId} not found", ErrorCodes.Data.DataNotFound, ErrorLevelEnum.Error)]);
        }

        // Attempts is cleared so the next drain sends the row at once instead of waiting out its
        // backoff window.
        row.State    = PrintStatusWriteQueueState.Pending;
        row.Attempts = 0;
        _queueRepo.Update(row);
        return Result.Ok;
    }

    private void ApplyOutcome(
        IPrintStatusWriteQueueRow            row,
        IValueResult<Integration.Itfc.Dtos.OrderItems.OrderItemSyncDto> putResult,
        PrintStatusSyncReportDto              report)
    {
        if (putResult.IsSuccess)
        {
            row.State        = PrintStatusWriteQueueState.Succeeded;
            row.LastError    = null;
            report.Drained++;
            return;
        }

        // Only the first error decides the outcome. With no errors the message becomes "unknown
        // error" and the code becomes 0, which is not transient, so such a row ends Failed.
        var primaryError = putResult.Errors.FirstOrDefault();
        var reason       = primaryError?.Message ?? "unknown error";
        var domainCode   = primaryError?.Code ?? 0;

        // Attempts grows on every unsuccessful PUT, transient or not, so the next backoff window
        // is computed from the new count.
        row.Attempts++;
        row.LastError = reason;

        // Transient = retry. Anything else marks the row Failed so the operator can decide.
        if (IsTransient(domainCode))
        {
            row.State = PrintStatusWriteQueueState.Pending;
            report.RetriesPending++;
        }
        else
        {
            row.State = PrintStatusWriteQueueState.Failed;
            // The failure entry carries the row's identifiers, target status, error text and the
            // already incremented Attempts count.
            report.Failed.Add(new PrintStatusSyncFailureDto
            {
                QueueRowId   = row.Id,
                OrderItemId  = row.OrderItemId,
                OrderWpId    = row.OrderWpId,
                ItemWpId     = row.ItemWpId,
                TargetStatus = row.TargetStatus,
                LastError    = reason,
                Attempts     = row.Attempts,
            });
        }
    }

    /// <summary>
    /// Domain error codes that warrant another attempt on a later drain.
    /// </summary>
    private static bool IsTransient(int domainCode)
    {
        // 5500, 5503 and 5429 are retried; any other code is treated as permanent.
        return domainCode switch
        {
            5500 or 5503 or 5429 => true,
            _                    => false,
        };
    }

    /// <summary>
    /// Pre-flight backoff guard. A row with no prior attempt always passes; otherwise
    /// the elapsed-since-last-attempt window has to satisfy
    /// <c>BackoffBase * 2^Attempts</c> capped at <see cref="BackoffCap"/>.
    /// </summary>
    private static bool IsBackoffWindowElapsed(IPrintStatusWriteQueueRow row)
    {
        // A row that has never been attempted is sent on the first drain that sees it.
        if (row.Attempts == 0) return true;

        // Example: Attempts 1 gives 2 × 200 ms = 400 ms and Attempts 3 gives 1.6 s. From Attempts
        // 11 on, 2048 exceeds the 1500-step limit, so the window stays at 5 minutes. Clamping the
        // shift at 32 keeps 1L << n within range for large counts.
        var window = TimeSpan.FromTicks(
            Math.Min(
                BackoffBase.Ticks * Math.Min(1L << Math.Min(row.Attempts, 32), BackoffCap.Ticks / BackoffBase.Ticks),
                BackoffCap.Ticks));

        // The window is measured from the row's Changed timestamp, or from Enqueued when Changed
        // is null, and compared against DateTime.UtcNow.
        var anchor = row.Changed ?? row.Enqueued;
        var quietUntil = anchor + window;
        return DateTime.UtcNow >= quietUntil;
    }
}
