/*
 * Runs the kiosk shipment workflow. Create reserves a fresh aggregation key at the shop (a taken key
 * is retried with a new one), moves the selected photos into a dated archive folder, makes
 * thumbnails, uploads the originals and finalizes the aggregation, which then awaits the customer's
 * confirmation. Drain asks the shop for the status of every waiting shipment, stages the confirmed
 * ones (each original times its copies) into the scanner output folder and abandons those left
 * waiting too long. Failed, unacknowledged shipments are the operator's attention list.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Kiosk;

/// <summary>
/// Implementation of <see cref="IKioskShipmentService"/> on the kiosk repositories and the shop's kiosk endpoints.
/// </summary>
public class KioskShipmentService : BaseService, IKioskShipmentService
{
    /// <summary>KioskClient's code for a reserve whose key already exists at the shop.</summary>
    private const int ReserveConflictCode = 6205;

    /// <summary>
    /// These are the limit and poll interval handed to KioskFileProbe.IsReadyAsync for each
    /// selected photo before it is moved out of the input folder.
    /// </summary>
    private static readonly TimeSpan FileReadyTimeout = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan FileReadyPoll = TimeSpan.FromMilliseconds(200);

    private readonly IKioskOptions _options;
    private readonly IKioskShipmentRepository _shipments;
    private readonly IKioskShipmentPhotoRepository _photos;
    private readonly IShopSyncClient _shopClient;
    private readonly IKioskInFlightRegistry _inFlight;
    private readonly IIdGenerator<string> _keyGenerator;

    public KioskShipmentService(
        ILogger<KioskShipmentService> logger,
        IMapper mapper,
        IOption option,
        IKioskOptions options,
        IKioskShipmentRepository shipments,
        IKioskShipmentPhotoRepository photos,
        IShopSyncClient shopClient,
        IKioskInFlightRegistry inFlight,
        IIdGenerator<string>? keyGenerator = null) : base(logger, mapper, option)
    {
        // Every dependency except the key generator is required, and a null one throws here rather
        // than later inside a workflow.
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _shipments = shipments ?? throw new ArgumentNullException(nameof(shipments));
        _photos = photos ?? throw new ArgumentNullException(nameof(photos));
        _shopClient = shopClient ?? throw new ArgumentNullException(nameof(shopClient));
        _inFlight = inFlight ?? throw new ArgumentNullException(nameof(inFlight));
        // Without an injected generator, keys come from a TinyHash over KioskAggKey's charset and
        // length.
        _keyGenerator = keyGenerator ?? new TinyHash(KioskAggKey.Charset, KioskAggKey.Length);
    }

    /// <summary>
    /// The steps run in a fixed order: validate settings, reserve a key, record the shipment, move,
    /// thumbnail, upload, finalize. Any exception lands in the catch below, which marks the
    /// shipment failed only if it was already recorded.
    /// </summary>
    public async Task<IValueResult<KioskShipmentDto>> CreateShipmentAsync(
        IReadOnlyList<string> selectedFilePaths, IProgress<KioskProgressDto>? progress, CancellationToken ct = default)
    {
        // This stays null until the shipment is built after the reserve, which lets the catch tell
        // an early failure, with nothing archived, from a later one.
        KioskShipment? shipment = null;
        try
        {
            // Both settings are checked before reserving, so a misconfigured kiosk never takes a
            // key at the shop.
            if (!KioskSettingsValidator.TryParseConfirmBaseUrl(_options.ConfirmBaseUrl, out _))
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "The kiosk confirm base URL is not configured.");
            if (!KioskSettingsValidator.IsArchiveRootValid(_options.ArchiveRoot))
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "The kiosk archive root is not configured.");

            Report(progress, KioskProgressPhase.Reserve, 0);
            var key = await ReserveAsync(selectedFilePaths.Count, ct);

            // The archive folder is ArchiveRoot, then the local date as yyyy-MM-dd, then the key,
            // so each shipment gets its own folder under a per-day folder.
            var folder = Path.Combine(_options.ArchiveRoot, DateTime.Now.ToString("yyyy-MM-dd"), key);
            shipment = new KioskShipment
            {
                AggregationKey = key,
                Status = KioskShipmentStatus.Uploading,
                ArchiveFolderPath = folder,
                PhotoCount = selectedFilePaths.Count,
                ConfirmUrl = KioskSettingsValidator.EnsureTrailingSlash(_options.ConfirmBaseUrl) + key,
            };
            // The shipment is recorded as Uploading before any file is touched, so a failure while
            // moving or uploading can still be written against it.
            _shipments.Add(shipment);

            // Move: wait until each file is completely written, then take it out of the input folder.
            Report(progress, KioskProgressPhase.Move, 0.1);
            Directory.CreateDirectory(folder);
            var photos = new List<KioskShipmentPhoto>();
            for (var i = 0; i < selectedFilePaths.Count; i++)
            {
                var source = selectedFilePaths[i];
                // A photo that is missing or not ready within FileReadyTimeout aborts the
                // shipment. Photos moved before it stay in the archive folder.
                if (!await KioskFileProbe.IsReadyAsync(source, FileReadyTimeout, FileReadyPoll, ct))
                    throw new CodeException(ErrorCodes.General.UnknownError, $"Photo '{source}' is missing or still being written.");
                // The archived file keeps its source name. PhotoIndex is the position in
                // selectedFilePaths and later names the staged copies.
                var archived = Path.Combine(folder, Path.GetFileName(source));
                File.Move(source, archived);
                photos.Add(new KioskShipmentPhoto
                {
                    ShipmentId = shipment.Id,
                    PhotoIndex = i,
                    OriginalFileName = Path.GetFileName(source),
                    LocalOriginalPath = archived,
                    Copies = 1,
                });
            }
            // Photo rows are saved in one batch only after every move has succeeded, so a failed
            // move leaves none of them saved.
            _photos.AddRange(photos);

            Report(progress, KioskProgressPhase.Thumbnail, 0.3);
            foreach (var photo in photos)
            {
                // The thumbnail sits beside the original with .thumb.jpg replacing the extension;
                // for example, IMG_0042.png gives IMG_0042.thumb.jpg.
                photo.ThumbnailPath = Path.Combine(folder, Path.GetFileNameWithoutExtension(photo.OriginalFileName) + ".thumb.jpg");
                KioskThumbnailMaker.Create(photo.LocalOriginalPath, photo.ThumbnailPath, _options.ThumbnailSize);
            }

            foreach (var photo in photos)
            {
                // Uploads span the fractions 0.4 to 0.85. With 4 photos the reports are 0.4,
                // 0.5125, 0.625 and 0.7375, before finalize reports 0.9.
                Report(progress, KioskProgressPhase.Upload, 0.4 + 0.45 * photo.PhotoIndex / photos.Count);
                // Each original is opened and disposed within its own iteration. The uploader
                // never retries, so one failed upload fails the whole shipment.
                await using var stream = File.OpenRead(photo.LocalOriginalPath);
                var metadata = new MediaUploadMetadataDto
                {
                    Name = Path.GetFileNameWithoutExtension(photo.OriginalFileName),
                    FileSize = stream.Length,
                    MediaCategoryExtRef = _options.MediaAttachmentCategory,
                };
                // The returned WpId is saved on the photo at once, so an interrupted run keeps the
                // media ids that were already uploaded.
                photo.AttachmentId = Require(await _shopClient.Media.UploadAsync(stream, photo.OriginalFileName, metadata, null, ct), "Upload").WpId;
                _photos.Update(photo);
            }

            Report(progress, KioskProgressPhase.Finalize, 0.9);
            // Finalize lists every photo with its index, media id, file name and copy count, which
            // is still 1 here. The customer's confirmed counts arrive later through the drain.
            Require(await _shopClient.Kiosk.FinalizeAggregationAsync(key, photos.Select(p => new KioskPhotoCreateDto
            {
                PhotoIndex = p.PhotoIndex,
                MediaId = p.AttachmentId,
                FileName = p.OriginalFileName,
                Copies = p.Copies,
            }).ToList(), ct), "Finalize");

            // Only after finalize succeeds does the shipment become AwaitingConfirmation, the
            // state the drain polls.
            shipment.Status = KioskShipmentStatus.AwaitingConfirmation;
            _shipments.Update(shipment);
            Report(progress, KioskProgressPhase.Done, 1);
            return ValueResult<KioskShipmentDto>.Success(ToDto(shipment, photos));
        }
        catch (Exception ex)
        {
            // shipment is null when validation or the reserve failed. In that case nothing was
            // archived and there is no local row to mark.
            Logger.LogError(ex, "Kiosk shipment {AggKey} failed: {Message}", shipment?.AggregationKey, ex.Message);
            if (shipment != null)
            {
                // The photos already left the input folder, so the shipment stays listed for the operator.
                shipment.Status = KioskShipmentStatus.Failed;
                shipment.LastDrainError = ex.Message;
                _shipments.Update(shipment);
                // The shop is told using the stage name "reserved" and CancellationToken.None, so
                // a cancelled run still reports the failure.
                await _shopClient.Kiosk.MarkFailedAsync(shipment.AggregationKey, ex.Message, "reserved", CancellationToken.None);
            }
            // A CodeException keeps its code in the result, and any other exception is wrapped as
            // it is.
            return ex is CodeException code ? ValueResult<KioskShipmentDto>.Failure(code) : ValueResult<KioskShipmentDto>.Failure(ex);
        }
    }

    public async Task<IValueResult<ValueDto<int>>> DrainConfirmedAsync(CancellationToken ct = default)
    {
        try
        {
            // Stale in-flight claims are pruned with the configured grace period before any
            // staging starts.
            _inFlight.PruneStale(_options.InFlightGraceSeconds);
            // Confirmed shipments are polled too, so one whose staging failed below the attempt
            // limit is retried on the next drain. Keys are matched ignoring case.
            var waiting = _shipments.GetByStatus([KioskShipmentStatus.AwaitingConfirmation, KioskShipmentStatus.Confirmed], Paging.NoPaging)
                .ToDictionary(s => s.AggregationKey, StringComparer.OrdinalIgnoreCase);
            // When nothing is waiting, the shop is not called and the count is 0.
            if (waiting.Count == 0)
                return ValueResult<ValueDto<int>>.Success(new ValueDto<int>(0));

            var statuses = await _shopClient.Kiosk.GetStatusesAsync(waiting.Keys.ToList(), ct);
            // A failed status call returns its errors and changes no shipment.
            if (!statuses.IsSuccess)
                return ValueResult<ValueDto<int>>.Failure(statuses.Errors);

            var staged = 0;
            foreach (var status in statuses.Values)
            {
                // Statuses for keys that are not in the waiting set are ignored.
                if (!waiting.TryGetValue(status.AggKey, out var shipment))
                    continue;
                // The shop status must equal the exact lowercase string "confirmed".
                if (status.Status == "confirmed")
                {
                    // Only a staging that finishes is counted; a key claimed elsewhere or a failed
                    // attempt adds nothing.
                    if (await StageAsync(shipment, status, ct))
                        staged++;
                }
                else if (shipment.Status == KioskShipmentStatus.AwaitingConfirmation
                         && shipment.Created < DateTime.UtcNow.AddHours(-_options.AwaitingTtlHours))
                {
                    // This branch handles an AwaitingConfirmation shipment that is not confirmed
                    // at the shop and was created more than AwaitingTtlHours before now, for
                    // example 48. It is abandoned at the shop first and then marked Cancelled
                    // locally. A locally Confirmed shipment never reaches this branch.
                    await _shopClient.Kiosk.AbandonAsync(shipment.AggregationKey, ct);
                    shipment.Status = KioskShipmentStatus.Cancelled;
                    _shipments.Update(shipment);
                }
            }

            return ValueResult<ValueDto<int>>.Success(new ValueDto<int>(staged));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Kiosk drain failed: {Message}", ex.Message);
            return ValueResult<ValueDto<int>>.Failure(ex);
        }
    }

    /// <summary>
    /// Attention shipments are returned without photos, since ToDto gets an empty list.
    /// </summary>
    public Task<IValuesResult<KioskShipmentDto>> GetAttentionShipmentsAsync(CancellationToken ct = default)
        => Task.FromResult<IValuesResult<KioskShipmentDto>>(Operation(() => ValuesResult<KioskShipmentDto>.Success(
            _shipments.GetUnacknowledgedFailures(Paging.NoPaging).Select(s => ToDto(s, [])).ToList())));

    public Task<IResult> AcknowledgeAsync(long shipmentId, CancellationToken ct = default)
        => Task.FromResult<IResult>(Operation(() =>
        {
            // An unknown id throws DataNotFound inside Operation, and nothing is updated.
            var shipment = _shipments.Get(shipmentId) ?? throw new CodeException(ErrorCodes.Data.DataNotFound, $"KioskShipment Id={shipmentId}");
            shipment.IsAcknowledged = true;
            _shipments.Update(shipment);
            return new Result();
        }));

    public Task<IValueResult<ValueDto<int>>> GetAttentionCountAsync(CancellationToken ct = default)
        => Task.FromResult<IValueResult<ValueDto<int>>>(Operation(() =>
            ValueResult<ValueDto<int>>.Success(new ValueDto<int>(_shipments.CountUnacknowledgedFailures()))));

    public Task<IValueResult<ValueDto<int>>> PurgeArchivesAsync(CancellationToken ct = default)
        => Task.FromResult<IValueResult<ValueDto<int>>>(Operation(() =>
        {
            var purged = 0;
            foreach (var shipment in _shipments.GetPurgeCandidates(_options.ArchiveRetentionDays, Paging.NoPaging))
            {
                // A folder that is already gone is skipped, but the shipment is still stamped as
                // purged and counted.
                if (Directory.Exists(shipment.ArchiveFolderPath))
                    Directory.Delete(shipment.ArchiveFolderPath, recursive: true);
                shipment.ArchivePurgedAt = DateTime.UtcNow;
                _shipments.Update(shipment);
                purged++;
            }
            return ValueResult<ValueDto<int>>.Success(new ValueDto<int>(purged));
        }));

    /// <summary>Reserves a new key at the shop, drawing another one while the drawn key is taken.</summary>
    private async Task<string> ReserveAsync(int photoCount, CancellationToken ct)
    {
        // At least one attempt runs even when MaxReserveAttempts is 0 or less. Every drawn key
        // costs an attempt, including a key already used locally, which is skipped without asking
        // the shop.
        for (var attempt = 0; attempt < Math.Max(1, _options.MaxReserveAttempts); attempt++)
        {
            var key = _keyGenerator.NewId();
            if (_shipments.GetByAggKey(key) != null)
                continue;
            var reserved = await _shopClient.Kiosk.ReserveAggregationAsync(new KioskAggregationReserveDto { AggKey = key, PhotoCount = photoCount }, ct);
            if (reserved.IsSuccess)
                return key;
            // Any error other than the conflict code ends the reserve through Require, which
            // throws the first error. A conflict only draws the next key.
            if (!reserved.Errors.Any(e => e.Code == ReserveConflictCode))
                Require(reserved, "Reserve");
            Logger.LogInformation("Kiosk key {AggKey} is taken at the shop; drawing another.", key);
        }

        // Running out of attempts throws using the conflict code, so callers see the same code as
        // for a taken key.
        throw new CodeException(ReserveConflictCode, $"Reserve: no free aggregation key after {_options.MaxReserveAttempts} attempts.");
    }

    /// <summary>
    /// Copies each archived original as often as the customer confirmed into the scanner output folder and tells
    /// the shop. A failure counts an attempt; the last allowed attempt fails the shipment here and at the shop.
    /// </summary>
    private async Task<bool> StageAsync(IKioskShipment shipment, KioskStatusDto status, CancellationToken ct)
    {
        var key = shipment.AggregationKey;
        // If another run holds this key, staging is skipped and reported as not staged, and a
        // later drain picks the shipment up again.
        if (!_inFlight.TryClaim(key))
            return false;
        try
        {
            // Status and ConfirmedAt change in memory first. They are saved only by the Update on
            // success or by the one in the catch.
            shipment.Status = KioskShipmentStatus.Confirmed;
            // ??= keeps the time of the first confirmed attempt across retries.
            shipment.ConfirmedAt ??= DateTime.UtcNow;
            Directory.CreateDirectory(_options.ScannerOutputFolder);
            foreach (var photo in _photos.GetPhotos(shipment.Id, Paging.NoPaging))
            {
                // Takes the shop's count for the same PhotoIndex, falls back to the stored count,
                // and is capped by MaxCopiesPerPhoto. For example, a shop count of 5 with a cap of
                // 3 gives 3. A count of 0 or less writes no files.
                var copies = Math.Min(status.Photos.FirstOrDefault(p => p.PhotoIndex == photo.PhotoIndex)?.Copies ?? photo.Copies, _options.MaxCopiesPerPhoto);
                // The applied count is saved before copying, so the row shows what was staged even
                // if a copy fails midway.
                _photos.SetPhotoCopies(shipment.Id, photo.PhotoIndex, copies);
                for (var copy = 1; copy <= copies; copy++)
                {
                    // Example: key K7Q2, PhotoIndex 0, copy 2 and a .jpg original give
                    // K7Q2_01_02.jpg, since the index is shown 1-based and both numbers are padded
                    // to two digits.
                    var target = Path.Combine(_options.ScannerOutputFolder,
                        $"{key}_{photo.PhotoIndex + 1:00}_{copy:00}{Path.GetExtension(photo.LocalOriginalPath)}");
                    // overwrite lets a retry replace the files a failed attempt already wrote
                    // under the same names.
                    File.Copy(photo.LocalOriginalPath, target, overwrite: true);
                    // The claim on this key is refreshed after each copied file.
                    _inFlight.Touch(key);
                }
            }

            // Staged is set locally only after the shop accepts the staged mark. If that call
            // fails, the copies remain on disk but the attempt counts as failed.
            Require(await _shopClient.Kiosk.MarkStagedAsync(key, ct), "Staged");
            shipment.Status = KioskShipmentStatus.Staged;
            shipment.StagedAt = DateTime.UtcNow;
            _shipments.Update(shipment);
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Cancellation is not caught here: it counts no attempt and saves nothing, and the
            // finally block still releases the claim.
            Logger.LogWarning(ex, "Staging kiosk shipment {AggKey} failed: {Message}", key, ex.Message);
            shipment.Attempts++;
            shipment.LastDrainError = ex.Message;
            // With MaxDrainAttempts set to 3, the third failure marks the shipment Failed here and
            // at the shop, which takes it out of the statuses the drain polls. Earlier failures
            // leave it Confirmed for a retry.
            if (shipment.Attempts >= _options.MaxDrainAttempts)
            {
                shipment.Status = KioskShipmentStatus.Failed;
                await _shopClient.Kiosk.MarkFailedAsync(key, ex.Message, "confirmed", ct);
            }
            _shipments.Update(shipment);
            return false;
        }
        finally
        {
            // The claim is released on success, on failure and on cancellation alike.
            _inFlight.Release(key);
        }
    }

    /// <summary>Returns the value of a successful shop call, otherwise throws its first error.</summary>
    private static T Require<T>(IValueResult<T> result, string step) where T : IDto, new()
    {
        // A success without a value is treated as a failure. With no error listed, the code is
        // UnknownError and the message reads, for example, "Upload: no answer".
        if (result.IsSuccess && result.Value != null)
            return result.Value;
        var error = result.Errors.FirstOrDefault();
        throw new CodeException(error?.Code ?? ErrorCodes.General.UnknownError, $"{step}: {error?.Message ?? "no answer"}");
    }

    /// <summary>
    /// A null progress makes reporting a no-op.
    /// </summary>
    private static void Report(IProgress<KioskProgressDto>? progress, KioskProgressPhase phase, double fraction)
        => progress?.Report(new KioskProgressDto { Phase = phase, Fraction = fraction });

    private static KioskShipmentDto ToDto(IKioskShipment shipment, IEnumerable<IKioskShipmentPhoto> photos)
    {
        var dto = new KioskShipmentDto
        {
            Id = shipment.Id,
            AggregationKey = shipment.AggregationKey,
            Status = shipment.Status,
            ArchiveFolderPath = shipment.ArchiveFolderPath,
            PhotoCount = shipment.PhotoCount,
            ConfirmedAt = shipment.ConfirmedAt,
            StagedAt = shipment.StagedAt,
            Attempts = shipment.Attempts,
            LastDrainError = shipment.LastDrainError,
            IsAcknowledged = shipment.IsAcknowledged,
            Created = shipment.Created,
            ConfirmUrl = shipment.ConfirmUrl,
        };
        // Photos are sorted by PhotoIndex whatever order the caller passes them in.
        dto.Photos.AddRange(photos.OrderBy(p => p.PhotoIndex).Select(p => new KioskShipmentPhotoDto
        {
            PhotoIndex = p.PhotoIndex,
            OriginalFileName = p.OriginalFileName,
            LocalOriginalPath = p.LocalOriginalPath,
            ThumbnailPath = p.ThumbnailPath,
            AttachmentId = p.AttachmentId,
            Copies = p.Copies,
        }));
        return dto;
    }
}
