using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync
{
    /// <summary>
    /// Push-side entity logic for <see cref="ShopSyncOrchestrator"/>.
    /// </summary>
    public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
    {
        /// <summary>
        /// Pushes categories that have no shop reference or have changed since their last sync, and
        /// returns how many the shop accepted. A failure on one category is logged and skipped, so
        /// the rest of the batch still goes out.
        /// </summary>
        private async Task<int> PushCategoriesAsync(CancellationToken ct)
        {
            ReportProgress("Pushing product categories", 0, 0, 10);
            var cursor = _cursorRepository.GetCursor(EntityProductCategory, SyncDirection.Outbound);
            DateTime? since = cursor?.LastSynced;
            // Reads only the first page of 500 categories, so one call pushes at most 500.
            var query = _productCategoryRepository.Query(new Paging(0, 500), false)
                .Where(c => c.ExtRef == null ||
                       (c.Changed != null && (c.LastSynced == null || c.Changed > c.LastSynced)));
            // Once a cursor exists, categories whose Changed is not newer than it are left out.
            // Categories with no Changed value are kept.
            if (since.HasValue)
                query = query.Where(c => c.Changed == null || c.Changed > since);
            var items = query.ToList();

            if (items.Count == 0)
            {
                Logger.LogInformation("Shop sync: no product categories need push.");
                return 0;
            }

            var pushed = 0;
            var anyFailed = false;
            DateTime? maxSynced = since;
            foreach (var cat in items)
            {
                ct.ThrowIfCancellationRequested();
                var dto = new ProductCategorySyncDto
                {
                    PmnfId = cat.Id,
                    SyncVersion = cat.SyncVersion,
                    ExtRef = cat.ExtRef,
                    Name = cat.Name ?? string.Empty,
                    Code = cat.Code ?? string.Empty,
                    Description = cat.Description,
                    ShortDescription = cat.ShortDescription,
                    SkuPrefix = cat.SKUPrefix,
                    SkuPostfix = cat.SKUPostfix,
                    ProtectionLevel = cat.ProtectionLevel.ToString(),
                    ProtectionMethods = cat.ProtectionMethods.ToString("F"),
                    ProtectionValue = cat.ProtectionValue,
                    VisualStyle = cat.VisualStyle.ToString(),
                    EndOfCampaign = cat.EndOfCampaign?.ToString("o")
                };

                // An update needs a numeric shop id greater than zero parsed from ExtRef. A
                // missing, unparsable or zero id falls back to creating a new category.
                var result = long.TryParse(ShopSyncOrchestrator.ExtractWpId(cat.ExtRef), out var wpId) && wpId > 0
                    ? await _shopClient.ProductCategories.UpdateAsync(wpId, dto, ct).ConfigureAwait(false)
                    : await _shopClient.ProductCategories.CreateAsync(dto, ct).ConfigureAwait(false);

                if (!result.IsSuccess)
                {
                    Logger.LogWarning("Push category {Code} failed: {Message}", cat.Code,
                        string.Join("; ", result.Errors.Select(e => e.Message)));
                    anyFailed = true;
                    continue;
                }

                cat.ExtRef = ExtRefBuilder.Encode(EntityProductCategory, result.Value!.WpId);
                cat.SyncVersion = result.Value.SyncVersion;
                // Falls back to the local UTC time when the shop returns no sync time, so
                // LastSynced is always set after a successful push.
                cat.LastSynced = result.Value.LastSynced ?? DateTime.UtcNow;
                _productCategoryRepository.Update((ProductCategory)cat);
                // Tracks the latest LastSynced among successful pushes to use as the new cursor.
                if (maxSynced == null || (cat.LastSynced.HasValue && cat.LastSynced.Value > maxSynced.Value))
                    maxSynced = cat.LastSynced;

                pushed++;
                // This step covers the 10–70 progress range. For example, 3 of 6 pushed gives 10 +
                // 60*3/6 = 40.
                ReportProgress("Pushing product categories", pushed, items.Count, 10 + (60 * pushed / items.Count));
            }

            // The cursor only moves when at least one push succeeded and none failed.
            if (pushed > 0 && !anyFailed && maxSynced.HasValue)
                _cursorRepository.SetCursor(EntityProductCategory, SyncDirection.Outbound, maxSynced, null);

            return pushed;
        }
    }
}
