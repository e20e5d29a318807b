using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>
/// Batch-stages print selections into a per-batch project folder. Items are
/// resolved to a <see cref="PrintRawMatchDto"/> via <see cref="IPrintRawIndex.Resolve"/>.
/// </summary>
public interface IBatchStagingService
{
    /// <summary>
    /// Event raised during staging so progress UI can follow the batch.
    /// </summary>
    event EventHandler<BatchStageProgressEventArgs>? Progress;

    /// <summary>
    /// Stages a batch of selected items into a per-batch directory
    /// tree. Re-staging an already-staged item reports
    /// <see cref="StagedItemState.AlreadyStaged"/>.
    /// </summary>
    Task<IValueResult<BatchStageReportDto>> StageAsync(
        BatchStageRequestDto request,
        CancellationToken ct = default,
        string? outputRootOverride = null);
}
