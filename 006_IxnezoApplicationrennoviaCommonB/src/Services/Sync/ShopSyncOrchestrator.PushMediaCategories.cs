using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync;

public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
{
    public async Task<int> PushMediaCategoriesAsync(CancellationToken ct)
    {
        ReportProgress("Pushing media categories", 0, 0, 25);
        var since = _cursorRepository.GetCursor(EntityMediaCategory, SyncDirection.Outbound)?.LastSynced;

        // Selects categories never pushed (no ExtRef) or changed after their own last sync; only
        // the first page of 1000 is read per run.
        var query = _mediaCategoryRepository.Query(new Paging(0, 1000), tracking: false)
            .Where(c => c.ExtRef == null || (c.Changed != null && (c.LastSynced == null || c.Changed > c.LastSynced)));

        if (since.HasValue)
        {
            // Narrows to changes after the cursor, but rows with no Changed value still pass so
            // never-pushed categories are not skipped.
            query = query.Where(c => c.Changed == null || c.Changed > since);
        }

        var pending = query.ToList();

        if (pending.Count == 0) return 0;

        var pushed = 0;
        DateTime? maxProcessed = since;
        var anyFailed = false;
        foreach (var category in pending)
        {
            ct.ThrowIfCancellationRequested();
            string? parentExtRef = null;
            // The parent is linked by its shop reference; a child whose parent is not yet pushed
            // waits for a later run.
            if (category.ParentMediaCategoryId.HasValue)
            {
                var parent = _mediaCategoryRepository.Get(category.ParentMediaCategoryId.Value);
                parentExtRef = parent?.ExtRef;
                if (parent != null && parentExtRef == null)
                {
                    anyFailed = true;
                    continue;
                }
            }

            var dto = new MediaCategorySyncDto
            {
                PmnfId = category.Id,
                SyncVersion = category.SyncVersion,
                ExtRef = category.ExtRef,
                Name = category.Name ?? string.Empty,
                Code = category.Code ?? string.Empty,
                ParentExtRef = parentExtRef,
            };

            var wpId = ExtractWpId(category.ExtRef);
            // A positive numeric id from ExtRef means the shop already holds the category, so it
            // is updated; otherwise it is created.
            var result = long.TryParse(wpId, out var existing) && existing > 0
                ? await _shopClient.MediaCategories.UpdateAsync(existing, dto, ct).ConfigureAwait(false)
                : await _shopClient.MediaCategories.CreateAsync(dto, ct).ConfigureAwait(false);

            if (!result.IsSuccess)
            {
                Logger.LogWarning("Push media category {Code} failed: {Message}", category.Code, string.Join("; ", result.Errors.Select(e => e.Message)));
                // A failed category keeps its old ExtRef and LastSynced, so the selection picks it
                // up again next run.
                anyFailed = true;
                continue;
            }

            category.ExtRef = ExtRefBuilder.Encode(EntityMediaCategory, result.Value!.WpId);
            category.SyncVersion = result.Value.SyncVersion;
            // Falls back to the local UTC time when the shop returns no sync time.
            category.LastSynced = result.Value.LastSynced ?? DateTime.UtcNow;
            _mediaCategoryRepository.Update((MediaCategory)category);
            if (maxProcessed is null || category.LastSynced > maxProcessed)
                maxProcessed = category.LastSynced;
            pushed++;
            // Progress runs from 25 to 35; e.g. 3 of 6 pushed gives 25 + 30/6 = 30.
            ReportProgress("Pushing media categories", pushed, pending.Count, 25 + (10 * pushed / pending.Count));
        }

        // The cursor only moves when something was pushed and nothing is left pending, and only
        // forward to the latest sync time seen.
        if (pushed > 0 && maxProcessed.HasValue && !anyFailed)
        {
            _cursorRepository.SetCursor(EntityMediaCategory, SyncDirection.Outbound, maxProcessed.Value);
        }
        Logger.LogInformation("Shop sync: pushed {Count} media categories.", pushed);
        return pushed;
    }
}
