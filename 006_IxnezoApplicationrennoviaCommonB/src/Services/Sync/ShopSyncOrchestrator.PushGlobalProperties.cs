using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync
{
    public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
    {
        // Attributes (no parent) are pushed before their terms so that a term's parent
        // already carries a shop reference when the term is upserted.
        private async Task<int> PushGlobalPropertiesAsync(CancellationToken ct)
        {
            ReportProgress("Pushing global properties", 0, 0, 14);

            var cursor = _cursorRepository.GetCursor(EntityGlobalProperty, SyncDirection.Push);
            var since = cursor?.LastSynced;

            // A row is pending when it has never been pushed, or when it changed after its own
            // last push. Rows with no Changed value pass the cursor filter below.
            IQueryable<IGlobalProperty> query = _globalPropertyRepository.Query(new Paging(0, 1000), false)
                .Where(p => p.ExtRef == null
                         || (p.Changed != null && (p.LastSynced == null || p.Changed > p.LastSynced)));
            if (since.HasValue) {
                query = query.Where(p => p.Changed == null || p.Changed > since);
            }

            var pending = query.ToList();
            if (pending.Count == 0) {
                return 0;
            }

            var attributes = pending.Where(p => !p.ParentPropertyId.HasValue || p.ParentPropertyId.Value == 0L).ToList();
            var terms = pending.Where(p => p.ParentPropertyId.HasValue && p.ParentPropertyId.Value != 0L).ToList();

            var pushed = 0;
            var failed = false;
            var newest = since;
            // Attributes come before terms, so a term's parent has already been pushed in this
            // same run when the term is sent.
            foreach (var property in attributes.Concat(terms)) {
                ct.ThrowIfCancellationRequested();

                var dto = new GlobalPropertySyncDto {
                    PmnfId = property.Id,
                    SyncVersion = property.SyncVersion,
                    ExtRef = property.ExtRef,
                    Kind = !property.ParentPropertyId.HasValue || property.ParentPropertyId.Value == 0L ? "attribute" : "term",
                    Name = property.Name ?? string.Empty,
                    Code = property.Code ?? string.Empty,
                    Description = property.Description,
                    ParentPmnfId = property.ParentPropertyId
                };
                // An ExtRef that holds no number parses to null, so the shop call gets no id and
                // the property is sent without an existing shop reference.
                long? wpId = long.TryParse(ExtractWpId(property.ExtRef), out var parsedWpId) ? parsedWpId : null;

                var upsert = await _shopClient.GlobalProperties.UpsertAsync(dto, wpId, ct);
                if (!upsert.IsSuccess) {
                    Logger.LogWarning("Push global property {Code} failed: {Message}",
                        property.Code, string.Join("; ", upsert.Errors.Select(e => e.Message)));
                    // A failed push leaves ExtRef and LastSynced unchanged, so the row stays
                    // pending and is picked up again on the next run.
                    failed = true;
                    continue;
                }

                var refKind = string.Equals(upsert.Value.Kind, "attribute", StringComparison.OrdinalIgnoreCase) ? "attr" : "term";
                // The shop's reported kind decides the stored reference, for example "attr:42" or
                // "term:42" after the entity prefix.
                property.ExtRef = $"{EntityGlobalProperty}|{refKind}:{upsert.Value.WpId}";
                property.LastSynced = DateTime.UtcNow;
                _globalPropertyRepository.Update((GlobalProperty)property);

                if (!newest.HasValue || property.LastSynced > newest) {
                    newest = property.LastSynced;
                }

                pushed++;
                // Progress runs from 14 to 24. For example, 3 of 6 pushed gives 14 + 30/6 = 19.
                ReportProgress("Pushing global properties", pushed, pending.Count, 14 + 10 * pushed / pending.Count);
            }

            // The cursor moves only when at least one push succeeded and none failed. It is set
            // to the newest LastSynced from this run.
            if (pushed > 0 && !failed && newest.HasValue) {
                _cursorRepository.SetCursor(EntityGlobalProperty, SyncDirection.Push, newest, null);
            }

            Logger.LogInformation("Shop sync: pushed {Count} global properties.", pushed);
            return pushed;
        }
    }
}
