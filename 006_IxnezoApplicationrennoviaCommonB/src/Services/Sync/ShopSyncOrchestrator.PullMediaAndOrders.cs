// Services/Sync/ShopSyncOrchestrator.cs

using System.Text.Json;

using AutoMapper;

using Microsoft.Extensions.Logging;

using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Data.Itfc.UnitOfWorks;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

using OrderDto = Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities.OrderDto;
using OrderItemDto = Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities.OrderItemDto;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync;

public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
{
    // ─── PULL: Media categories ───────────────────────────────────────────────

    private async Task<int> PullMediaCategoriesAsync(bool forceFullPull, CancellationToken ct)
    {
        ReportProgress("Pulling media categories from shop", 0, 0, 60);
        int pulled = 0;
        int page = 0;
        DateTime? mostRecent = null;
        // Cursor is read per entity and direction; a forced full pull passes a null since, so
        // every page is fetched again and existing rows are matched by ExtRef or Code, not
        // duplicated.
        var since = forceFullPull
            ? null
            : _cursorRepository.GetCursor(EntityMediaCategory, SyncDirection.Pull)?.LastSynced;
        // Parent links are collected and applied after all pages, because a child can arrive on an
        // earlier page than its parent and the parent lookup would miss it.
        var parentLinks = new List<(string ChildExtRef, string ParentExtRef)>();

        while (true)
        {
            ct.ThrowIfCancellationRequested();
            var result = await _shopClient.MediaCategories.GetAsync(new Paging(page, 100), since, ct);
            if (!result.IsSuccess)
            {
                Logger.LogWarning("Pull media categories: {Errors}", string.Join("; ", result.Errors.Select(e => e.Message)));
                break;
            }

            var rows = result.Values.ToList();
            if (rows.Count == 0)
                break;

            foreach (var wire in rows)
            {
                ct.ThrowIfCancellationRequested();
                var extRef = string.IsNullOrEmpty(wire.ExtRef)
                    ? ExtRefBuilder.Encode(EntityMediaCategory, wire.WpId)
                    : wire.ExtRef;

                // Lookup order is ExtRef, then Code, then a new entity; matching on Code lets a
                // locally created category take over the shop's ExtRef instead of gaining a twin.
                var entity = (_mediaCategoryRepository.GetByExtRef(extRef, true)
                              ?? (string.IsNullOrEmpty(wire.Code)
                                  ? null
                                  : _mediaCategoryRepository.GetByCode(wire.Code, true))) as MediaCategory
                             ?? _mediaCategoryRepository.New() as MediaCategory;

                if (entity is null)
                    continue;

                // An Id of zero marks an entity not yet stored, so Created is stamped only once.
                bool isNew = entity.Id == 0L;

                entity.Name = wire.Name ?? string.Empty;
                // If the wire carries no code, derive it from extRef.
                entity.Code = string.IsNullOrEmpty(wire.Code) ? extRef : wire.Code;
                entity.ExtRef = extRef;
                entity.SyncVersion = wire.SyncVersion;
                entity.LastSynced = wire.LastSynced ?? DateTime.UtcNow;
                if (isNew)
                    entity.Created = DateTime.UtcNow;

                try
                {
                    _mediaCategoryRepository.Update(entity);
                    pulled++;
                    // The cursor advances to the newest LastSynced among rows that saved; a row
                    // whose save throws does not move it.
                    if (entity.LastSynced.HasValue)
                    {
                        var stamp = entity.LastSynced.Value;
                        if (mostRecent is null || stamp > mostRecent)
                            mostRecent = stamp;
                    }
                    // A link is queued only after the child saved, so the second pass never
                    // targets a row that failed.
                    if (!string.IsNullOrEmpty(wire.ParentExtRef))
                        parentLinks.Add((extRef, wire.ParentExtRef!));
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("Pull media category '{Code}' (wp_id={WpId}) failed: {Message}",
                        entity.Code, wire.WpId, ex.Message);
                }
            }

            ReportProgress("Pulling media categories from shop", pulled, pulled, 62);
            // A short page means the last page; with exactly 100 rows on the last page, one more
            // empty request ends the loop.
            if (rows.Count < 100)
                break;
            page++;
        }

        // Second pass — wire ParentMediaCategoryId now that all rows exist.
        if (parentLinks.Count > 0)
        {
            int linked = 0;
            foreach (var link in parentLinks)
            {
                ct.ThrowIfCancellationRequested();
                var child = _mediaCategoryRepository.GetByExtRef(link.ChildExtRef, true) as MediaCategory;
                var parent = _mediaCategoryRepository.GetByExtRef(link.ParentExtRef, true);
                if (child is null || parent is null)
                    continue;

                // The update is skipped when the parent is already set, so repeated syncs write
                // nothing for unchanged links.
                if (child.ParentMediaCategoryId != parent.Id)
                {
                    child.ParentMediaCategoryId = parent.Id;
                    try
                    {
                        _mediaCategoryRepository.Update(child);
                        linked++;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogWarning("Linking media category '{Child}' → '{Parent}' failed: {Message}",
                            link.ChildExtRef, link.ParentExtRef, ex.Message);
                    }
                }
            }
            Logger.LogInformation("Shop sync: linked {Count} media-category parents.", linked);
        }

        // With nothing pulled the cursor stays put, so a failed or empty run is retried from the
        // same point. When no row carried a stamp, the current time is used.
        if (pulled > 0)
            _cursorRepository.SetCursor(EntityMediaCategory, SyncDirection.Pull, mostRecent ?? DateTime.UtcNow, null);
        Logger.LogInformation("Shop sync: pulled {Count} media categories.", pulled);
        return pulled;
    }

    // ─── PULL: Media ─────────────────────────────────────────────────────────

    private async Task<int> PullMediaAsync(bool forceFullPull, CancellationToken ct)
    {
        ReportProgress("Pulling media from shop", 0, 0, 65);
        int pulled = 0;
        int page = 0;
        DateTime? mostRecent = null;
        var since = forceFullPull
            ? null
            : _cursorRepository.GetCursor(EntityMedia, SyncDirection.Pull)?.LastSynced;
        // A null query asks for all media; the since filter is applied only when a cursor exists
        // and no full pull was requested.
        var query = since is null ? null : new MediaListQueryDto { SyncedSince = since };

        while (true)
        {
            ct.ThrowIfCancellationRequested();
            var result = await _shopClient.Media.GetAsync(new Paging(page, 100), query, ct);
            if (!result.IsSuccess)
            {
                Logger.LogWarning("Pull media: {Errors}", string.Join("; ", result.Errors.Select(e => e.Message)));
                break;
            }

            var rows = result.Values.ToList();
            if (rows.Count == 0)
                break;

            foreach (var wire in rows)
            {
                ct.ThrowIfCancellationRequested();
                var extRef = string.IsNullOrEmpty(wire.ExtRef)
                    ? ExtRefBuilder.Encode(EntityMedia, wire.WpId)
                    : wire.ExtRef;

                // Media is matched by ExtRef alone, unlike categories, so a local file without the
                // shop's ExtRef is not reused.
                var entity = _mediaRepository.GetByExtRef(extRef, false, true).FirstOrDefault() as Media
                             ?? _mediaRepository.New() as Media;
                if (entity is null)
                    continue;

                bool isNew = entity.Id == 0L;

                entity.Name = wire.Name ?? string.Empty;
                // Example: WpId 42 with no file name gives "42_media-42"; the WpId prefix keeps
                // names from different shop items apart. The name is set only on create, so a
                // rename in the shop does not change a stored file name.
                var originalFileName = string.IsNullOrEmpty(wire.FileName) ? $"media-{wire.WpId}" : wire.FileName;
                if (isNew)
                    entity.FileName = $"{wire.WpId}_{originalFileName}";
                entity.FileSize = wire.FileSize;
                entity.Width = wire.Width;
                entity.Height = wire.Height;
                entity.ColorDepth = wire.ColorDepth;
                entity.DpiW = wire.DpiW;
                entity.DpiH = wire.DpiH;
                entity.IsRaw = wire.IsRaw;
                entity.IsWatermarked = wire.IsWatermarked;
                // StoragePath takes the remote URL when the wire provides one.
                entity.StoragePath = wire.Url ?? wire.StoragePath ?? string.Empty;

                if (!string.IsNullOrEmpty(wire.MediaCategoryExtRef))
                {
                    // An unknown category ExtRef leaves MediaCategoryId as it was; categories are
                    // pulled before media so that the lookup can find them.
                    var catEntity = _mediaCategoryRepository.GetByExtRef(wire.MediaCategoryExtRef, true);
                    if (catEntity is not null)
                        entity.MediaCategoryId = catEntity.Id;
                }

                entity.ExtRef = extRef;
                entity.SyncVersion = wire.SyncVersion;
                entity.LastSynced = wire.LastSynced ?? DateTime.UtcNow;
                if (isNew)
                    entity.Created = DateTime.UtcNow;

                try
                {
                    _mediaRepository.Update(entity);
                    pulled++;
                    if (entity.LastSynced.HasValue)
                    {
                        var stamp = entity.LastSynced.Value;
                        if (mostRecent is null || stamp > mostRecent)
                            mostRecent = stamp;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("Pull media '{FileName}' (wp_id={WpId}) failed: {Message}", entity.FileName, wire.WpId, ex.Message);
                }
            }

            ReportProgress("Pulling media from shop", pulled, pulled, 68);
            if (rows.Count < 100)
                break;
            page++;
        }

        if (pulled > 0)
            _cursorRepository.SetCursor(EntityMedia, SyncDirection.Pull, mostRecent ?? DateTime.UtcNow, null);
        Logger.LogInformation("Shop sync: pulled {Count} media items.", pulled);
        return pulled;
    }

    // ─── PULL: Orders (orchestrated through IOrderService.UpsertOrder) ───────

    private async Task<int> PullOrdersAsync(bool forceFullPull, CancellationToken ct)
    {
        ReportProgress("Pulling orders from shop", 0, 0, 88);
        int pulled = 0;
        int page = 0;
        DateTime? mostRecent = null;
        var since = forceFullPull
            ? null
            : _cursorRepository.GetCursor(EntityOrder, SyncDirection.Pull)?.LastSynced;
        var query = since is null ? null : new OrderListQueryDto { Since = since };
        bool itemsFailed = false;

        while (true)
        {
            ct.ThrowIfCancellationRequested();
            var result = await _shopClient.Orders.GetAsync(new Paging(page, 100), query, ct);
            if (!result.IsSuccess)
            {
                Logger.LogWarning("Pull orders: {Errors}", string.Join("; ", result.Errors.Select(e => e.Message)));
                break;
            }

            var rows = result.Values.ToList();
            if (rows.Count == 0)
                break;

            foreach (var wire in rows)
            {
                ct.ThrowIfCancellationRequested();

                var orderDto = Mapper.Map<OrderDto>(wire);
                orderDto.ExtRef = string.IsNullOrEmpty(wire.ExtRef)
                    ? ExtRefBuilder.Encode(EntityOrder, wire.WpId)
                    : wire.ExtRef;

                // Items are fetched per order. If this call fails, the order is skipped and the
                // cursor is left where it was.
                var itemsResult = await _shopClient.OrderItems.GetAsync(wire.WpId, null, ct);
                if (!itemsResult.IsSuccess)
                {
                    Logger.LogWarning("Pull order items for '{ExtRef}' (wp_id={WpId}) failed: {Errors}",
                        orderDto.ExtRef, wire.WpId, string.Join("; ", itemsResult.Errors.Select(e => e.Message)));
                    itemsFailed = true;
                    continue;
                }
                var itemDtos = new List<OrderItemDto>();
                if (itemsResult.IsSuccess)
                {
                    foreach (var wireItem in itemsResult.Values)
                    {
                        var itemDto = Mapper.Map<OrderItemDto>(wireItem);
                        // Items without ExtRef get one encoded with the order entity name and the
                        // item's WpId.
                        itemDto.ExtRef = string.IsNullOrEmpty(wireItem.ExtRef)
                            ? ExtRefBuilder.Encode(EntityOrder, wireItem.WpId)
                            : wireItem.ExtRef;
                        itemDtos.Add(itemDto);
                    }
                }

                // UpsertOrder stores the order with its items; on failure the order is skipped and
                // does not count toward the cursor.
                var upsertResult = _orderService.UpsertOrder(orderDto, itemDtos);
                if (!upsertResult.IsSuccess)
                {
                    Logger.LogWarning("Upsert order '{ExtRef}' failed: {Message}",
                        orderDto.ExtRef, string.Join("; ", upsertResult.Errors.Select(e => e.Message)));
                    continue;
                }

                pulled++;
                // Here the stamp comes from the wire, not from a saved entity, so an order without
                // LastSynced never advances the cursor.
                if (wire.LastSynced.HasValue)
                {
                    var stamp = wire.LastSynced.Value;
                    if (mostRecent is null || stamp > mostRecent)
                        mostRecent = stamp;
                }
            }

            ReportProgress("Pulling orders from shop", pulled, pulled, 90);
            if (rows.Count < 100)
                break;
            page++;
        }

        if (pulled > 0 && !itemsFailed)
            _cursorRepository.SetCursor(EntityOrder, SyncDirection.Pull, mostRecent ?? DateTime.UtcNow, null);
        Logger.LogInformation("Shop sync: pulled {Count} orders.", pulled);
        return pulled;
    }
}
