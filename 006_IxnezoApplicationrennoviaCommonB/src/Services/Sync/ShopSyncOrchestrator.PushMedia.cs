using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync
{
    public partial class ShopSyncOrchestrator
    {
        public async Task<int> PushMediaAsync(CancellationToken ct)
        {
            ReportProgress("Pushing media", 0, 0, 36);

            var cursor = _cursorRepository.GetCursor(EntityMedia, SyncDirection.Push);
            var since = cursor?.LastSynced;

            // Only records never pushed (no ExtRef) or edited after their own last sync are
            // picked; Paging(0, 1000) caps one run at 1000 items, the rest wait for the next run.
            var query = _mediaRepository.Query(new Paging(0, 1000))
                .Where(m => m.ExtRef == null
                    || (m.Changed != null && (m.LastSynced == null || m.Changed > m.LastSynced)));

            // With a cursor, changed rows must also be newer than it unless they are still not
            // synced since their last change; rows with no Changed stamp pass this filter.
            if (since.HasValue)
                query = query.Where(m => m.Changed == null || m.Changed > since
                    || m.LastSynced == null || m.Changed > m.LastSynced);

            var items = query.ToList();
            if (items.Count == 0)
                return 0;

            var syncedCount = 0;
            // Starts at the old cursor so the saved value never falls below it unless the shop
            // returns an earlier time.
            var latestSynced = since;

            foreach (var media in items)
            {
                ct.ThrowIfCancellationRequested();

                // Resolve parent refs.
                string? mcRef = null;
                if (media.MediaCategoryId.HasValue)
                    mcRef = _mediaCategoryRepository.Get(media.MediaCategoryId.Value)?.ExtRef;

                string? srcRef = null;
                if (media.SourceMediaId.HasValue)
                    srcRef = _mediaRepository.Get(media.SourceMediaId.Value)?.ExtRef;

                IValueResult<MediaSyncDto> r;

                // A positive id parsed from ExtRef means the item already exists in the shop;
                // anything else, including a null ExtRef, takes the upload branch.
                if (long.TryParse(ExtractWpId(media.ExtRef), out var wpId) && wpId > 0)
                {
                    // Existing WP media — metadata update.
                    var update = new MediaSyncDto
                    {
                        PmnfId = media.Id,
                        SyncVersion = media.SyncVersion,
                        ExtRef = media.ExtRef,
                        Name = media.Name ?? string.Empty,
                        FileName = media.FileName,
                        FileSize = media.FileSize,
                        Width = media.Width,
                        Height = media.Height,
                        ColorDepth = media.ColorDepth,
                        DpiW = media.DpiW,
                        DpiH = media.DpiH,
                        IsRaw = media.IsRaw,
                        IsWatermarked = media.IsWatermarked,
                        StoragePath = media.StoragePath,
                        MediaCategoryExtRef = mcRef,
                        SourceMediaExtRef = srcRef,
                    };

                    r = await _shopClient.Media.UpdateAsync(wpId, update, ct);
                }
                else
                {
                    // New media — resolve the local file from storage_path and upload bytes + metadata.
                    var localPath = ResolveLocalMediaPath(media.StoragePath);
                    if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
                    {
                        Logger.LogWarning(
                            "Push media skipped — local file missing for '{FileName}' (storage_path='{StoragePath}').",
                            media.FileName, media.StoragePath);
                        // Skipped items keep their state, so they are selected again on the next
                        // run.
                        continue;
                    }

                    var metadata = new MediaUploadMetadataDto
                    {
                        PmnfId = media.Id,
                        Name = media.Name ?? string.Empty,
                        FileSize = media.FileSize,
                        Width = media.Width,
                        Height = media.Height,
                        ColorDepth = media.ColorDepth,
                        DpiW = media.DpiW,
                        DpiH = media.DpiH,
                        IsRaw = media.IsRaw,
                        IsWatermarked = media.IsWatermarked,
                        StoragePath = media.StoragePath,
                        MediaCategoryExtRef = mcRef,
                        SourceMediaExtRef = srcRef,
                    };

                    // The stream is disposed once the upload has finished, before results are
                    // applied.
                    using (var fileStream = File.OpenRead(localPath))
                    {
                        r = await _shopClient.Media.UploadAsync(
                            fileStream,
                            string.IsNullOrEmpty(media.FileName) ? Path.GetFileName(localPath) : media.FileName,
                            metadata, ct: ct);
                    }
                }

                if (!r.IsSuccess)
                {
                    Logger.LogWarning("Push media {FileName} failed: {Message}",
                        media.FileName, string.Join("; ", r.Errors.Select(e => e.Message)));
                    // A failed item does not count and does not move the cursor.
                    continue;
                }

                // The shop's id, version and sync time overwrite local values so the next query
                // sees this item as in sync.
                media.ExtRef = ExtRefBuilder.Encode(EntityMedia, r.Value.WpId);
                media.SyncVersion = r.Value.SyncVersion;
                // Uses the local UTC clock when the shop sends no time.
                media.LastSynced = r.Value.LastSynced ?? DateTime.UtcNow;
                _mediaRepository.Update((Media)media);

                if (latestSynced == null || (media.LastSynced != null && media.LastSynced > latestSynced))
                    latestSynced = media.LastSynced;

                syncedCount++;
                // Progress runs across 36 to 51; with 4 items, the third gives 36 + 45 / 4 = 47
                // (integer division). The total counts skipped items too, so the end can stay
                // below 51.
                ReportProgress("Pushing media", syncedCount, items.Count, 36 + 15 * syncedCount / items.Count);
            }

            // The cursor only moves when at least one item was pushed.
            if (syncedCount > 0 && latestSynced.HasValue)
                _cursorRepository.SetCursor(EntityMedia, SyncDirection.Push, latestSynced.Value);

            Logger.LogInformation("Shop sync: pushed {Count} media items.", syncedCount);
            return syncedCount;
        }
    }
}
