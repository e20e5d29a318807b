namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync;

using Microsoft.Extensions.Logging;

using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

/// <summary>
/// Concrete implementation of IShopSyncOrchestrator.
/// Coordinates all adapters in the correct FK/dependency order,
/// manages cursors, and reports progress.
/// </summary>
public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
{
    private async Task<int> PushProductsAsync(
        CancellationToken ct)
    {
        // Starts this stage at overall progress 55.
        ReportProgress("Pushing products", 0, 0, 55);

        var cursor = _cursorRepository.GetCursor(
            EntityProduct, SyncDirection.Push);
        var since = cursor?.LastSynced;

        // Only the first page of up to 1000 products is read; the cursor then limits later runs to
        // newer changes.
        var query = _productRepository.Query(
            new Paging(0, 1000));
        var changed = query
            .Where(p => p.ExtRef == null ||
                p.Changed != null &&
                (p.LastSynced == null ||
                 p.Changed > p.LastSynced));

        // With a cursor, only products changed after it (or never changed) are taken, on top of
        // the per-product check above.
        if (since.HasValue)
        {
            changed = changed.Where(
                p => p.Changed == null ||
                     p.Changed > since);
        }

        var products = changed.ToList();
        if (products.Count == 0)
        {
            return 0;
        }

        var total = products.Count;
        var index = 0;
        DateTime? lastSynced = since;
        var anyFailed = false;

        foreach (var product in products)
        {
            ct.ThrowIfCancellationRequested();

            // Resolve related ExtRefs
            string? categoryExtRef = null;
            if (product.ProductCategoryId
                is { } catIdCat && catIdCat > 0)
            {
                var cat = _productCategoryRepository
                    .Get(catIdCat);
                categoryExtRef = cat?.ExtRef;
            }

            string? thumbMediaExtRef = null;
            if (product.ThumbMediaId > 0)
            {
                var media = _mediaRepository
                    .Get(product.ThumbMediaId);
                thumbMediaExtRef = media?.ExtRef;
            }

            string? rawMediaExtRef = null;
            if (product.RawMediaId
                is { } rawIdCat && rawIdCat > 0)
            {
                var media = _mediaRepository
                    .Get(rawIdCat);
                rawMediaExtRef = media?.ExtRef;
            }

            string? originPropExtRef = null;
            if (product.OriginPropertyId
                is { } originIdCat && originIdCat > 0)
            {
                var prop = _globalPropertyRepository
                    .Get(originIdCat);
                originPropExtRef = prop?.ExtRef;
            }

            var dto = new ProductSyncDto
            {
                PmnfId = product.Id,
                SyncVersion = product.SyncVersion,
                ExtRef = product.ExtRef,
                Name = product.Name ?? string.Empty,
                Code = product.Code ?? string.Empty,
                Sku = product.SKU,
                Price = product.Price,
                ShortDescription =
                    product.ShortDescription,
                Description = product.Description,
                ParentPmnfId = product.ParentProductId,
                ProductCategoryExtRef =
                    categoryExtRef,
                ThumbMediaExtRef = thumbMediaExtRef,
                RawMediaExtRef = rawMediaExtRef,
                OriginPropertyExtRef =
                    originPropExtRef,
            };

            IValueResult<ProductSyncDto> result;
            // An update is sent only when the stored ExtRef yields a positive numeric id; a
            // missing, unparsable or zero id falls through to a create, so a product whose
            // reference cannot be read is created again.
            if (long.TryParse(
                    ExtractWpId(product.ExtRef),
                    out var existingWpId) &&
                existingWpId > 0)
            {
                result = await _shopClient
                    .Products.UpdateAsync(
                        existingWpId, dto, ct);
            }
            else
            {
                result = await _shopClient
                    .Products.CreateAsync(dto, ct);
            }

            // A failed push skips the rest of the loop, so index is not advanced and progress is
            // not reported for it; the count returned covers only successful pushes.
            if (!result.IsSuccess)
            {
                Logger.LogWarning(
                    "Push product {Code} failed: {Message}",
                    product.Code,
                    string.Join("; ",
                        result.Errors.Select(
                            e => e.Message)));
                anyFailed = true;
                continue;
            }
            else
            {
                var val = result.Value;
                product.ExtRef =
                    ExtRefBuilder.Encode(
                        EntityProduct,
                        val.WpId);
                product.SyncVersion =
                    val.SyncVersion;
                // Falls back to the local UTC time when the shop returns no timestamp, so
                // LastSynced is never left null after a successful push.
                product.LastSynced =
                    val.LastSynced
                    ?? DateTime.UtcNow;
                _productRepository.Update(
                    (Product)product);
                // The cursor moves to the newest LastSynced among successful pushes only, so
                // failed products keep older timestamps and are picked up again by the
                // ExtRef/Changed filter on the next run.
                if (lastSynced == null ||
                    product.LastSynced >
                        lastSynced)
                {
                    lastSynced =
                        product.LastSynced;
                }
            }

            index++;
            ReportProgress(
                "Pushing products",
                index, total,
                55 + 15 * index / total);
        }

        // The cursor is left untouched when nothing succeeded or any push failed, so a failed
        // product is not skipped next time.
        if (index > 0 && !anyFailed && lastSynced.HasValue)
        {
            _cursorRepository.SetCursor(
                EntityProduct,
                SyncDirection.Push,
                lastSynced);
        }

        Logger.LogInformation(
            "Shop sync: pushed {Count} products.",
            index);

        return index;
    }
}
