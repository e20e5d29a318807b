/*
 * Copies the RAW file of every request row into the output root, one destination per ordered copy,
 * with the folder layout from BatchDestinationBuilder. A missing RAW or a failed copy marks that
 * copy Failed and the run goes on. An existing destination is never overwritten: the same content
 * counts as AlreadyStaged, other content as HashMismatch. Progress is raised before and after each
 * copy; the report lists the copies in request order, ordinals 1..Quantity.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

/// <summary>
/// Stages a batch of matched RAW files into the per-batch folder tree under the output root.
/// </summary>
public class BatchStager : IBatchStagingService
{
    private readonly IPrintToolOptions           _options;
    private readonly IProductTreeRepository      _treeRepo;
    private readonly IProductCategoryRepository  _categoryRepo;
    private readonly ILogger<BatchStager>?       _logger;

    /// <inheritdoc />
    public event EventHandler<BatchStageProgressEventArgs>? Progress;

    /// <summary>Constructs the stager.</summary>
    public BatchStager(
        IPrintToolOptions           options,
        IProductTreeRepository      treeRepo,
        IProductCategoryRepository  categoryRepo,
        ILogger<BatchStager>?       logger = null)
    {
        _options      = options      ?? throw new ArgumentNullException(nameof(options));
        _treeRepo     = treeRepo     ?? throw new ArgumentNullException(nameof(treeRepo));
        _categoryRepo = categoryRepo ?? throw new ArgumentNullException(nameof(categoryRepo));
        _logger       = logger;
    }

    /// <inheritdoc />
    public async Task<IValueResult<BatchStageReportDto>> StageAsync(
        BatchStageRequestDto request,
        CancellationToken ct = default,
        string? outputRootOverride = null)
    {
        var outputRoot = string.IsNullOrWhiteSpace(outputRootOverride) ? _options.OutputRootPath : outputRootOverride;
        if (string.IsNullOrWhiteSpace(outputRoot))
        {
            return ValueResult<BatchStageReportDto>.Failure(
                [new Error("Output root path is not configured.", ErrorCodes.OrderPrintTool.OutputRootMissing, ErrorLevelEnum.Error)]);
        }

        var builder = new BatchDestinationBuilder(
            _options.DigitalPhotoCategoryNames, _treeRepo, _categoryRepo, _options.DigitalDataFormatNames);
        var report = new BatchStageReportDto { StartedAt = DateTime.UtcNow };
        int total = request.Rows.Sum(r => Math.Max(1, r.Quantity));
        int done = 0;

        foreach (var row in request.Rows)
        {
            for (int ordinal = 1; ordinal <= Math.Max(1, row.Quantity); ordinal++)
            {
                // Cancellation ends the run between copies; the caller gets the exception.
                ct.ThrowIfCancellationRequested();
                var item = new StagedItemDto { LocalItemId = row.LocalItemId, Ordinal = ordinal, SourcePath = row.SourceRawPath };
                try
                {
                    item.DestinationPath = builder.Build(outputRoot, row, ordinal, request.Aggregations);
                    Progress?.Invoke(this, new BatchStageProgressEventArgs { Done = done, Total = total, CurrentDestination = item.DestinationPath });
                    await StageOneAsync(item, ct);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger?.LogWarning(ex, "Staging item {Id} copy {Ordinal} failed", row.LocalItemId, ordinal);
                    item.State = StagedItemState.Failed;
                    item.ErrorMessage = ex.Message;
                }

                switch (item.State)
                {
                    case StagedItemState.Staged:        report.StagedCount++;        break;
                    case StagedItemState.AlreadyStaged: report.AlreadyStagedCount++; break;
                    case StagedItemState.HashMismatch:  report.HashMismatchCount++;  break;
                    default:                            report.FailedCount++;        break;
                }
                report.Items.Add(item);
                done++;
                Progress?.Invoke(this, new BatchStageProgressEventArgs
                {
                    Done = done, Total = total, CurrentDestination = item.DestinationPath, LastState = item.State,
                });
            }
        }

        report.FinishedAt = DateTime.UtcNow;
        return ValueResult<BatchStageReportDto>.Success(report);
    }

    private static async Task StageOneAsync(StagedItemDto item, CancellationToken ct)
    {
        if (!File.Exists(item.SourcePath))
        {
            item.State = StagedItemState.Failed;
            item.ErrorMessage = $"RAW source file not found: {item.SourcePath}";
            return;
        }

        if (File.Exists(item.DestinationPath))
        {
            byte[] sourceHash = await HashFileAsync(item.SourcePath, ct);
            byte[] destinationHash = await HashFileAsync(item.DestinationPath, ct);
            bool same = sourceHash.SequenceEqual(destinationHash);
            item.State = same ? StagedItemState.AlreadyStaged : StagedItemState.HashMismatch;
            item.ErrorMessage = same ? null : $"Destination file '{item.DestinationPath}' already exists with a different hash — refusing to overwrite.";
            return;
        }

        // The copy goes to a side file first, so a cancelled or failed copy never leaves a
        // half-written destination that a later run would take for a mismatch.
        Directory.CreateDirectory(Path.GetDirectoryName(item.DestinationPath)!);
        var partPath = item.DestinationPath + ".part";
        await using (var source = File.OpenRead(item.SourcePath))
        await using (var target = File.Create(partPath))
        {
            await source.CopyToAsync(target, ct);
            item.BytesCopied = target.Length;
        }
        File.Move(partPath, item.DestinationPath);
        item.State = StagedItemState.Staged;
    }

    private static async Task<byte[]> HashFileAsync(string path, CancellationToken ct)
    {
        await using var stream = File.OpenRead(path);
        return await SHA256.HashDataAsync(stream, ct);
    }
}
