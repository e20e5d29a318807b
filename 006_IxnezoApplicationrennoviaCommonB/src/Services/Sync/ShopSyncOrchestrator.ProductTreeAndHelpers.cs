using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync;

/// <summary>
/// Implements <see cref="IShopSyncOrchestrator"/>: orchestrates a single push or pull pass over
/// the synced aggregate, exposes a process-scoped "is running" lock, reports live progress, and
/// computes the diff-replace payload for each edge.
/// </summary>
public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
{
    #region Private methods

    /// <summary>
    /// Tree-shape rebuild. Reads every pmnf_product_tree row and ships one node per row to the
    /// shop: the node carries the row's product category id, and its parent link is the product
    /// category id of the parent tree row (or null when the row has no known parent).
    ///
    /// <para>
    /// The shape is read from pmnf_product_tree directly rather than from the category-level
    /// parent pointer, so the shop's tree follows the source tree rows.
    /// </para>
    /// </summary>
    private async Task<int> PushProductTreeAsync(CancellationToken ct)
    {
        ReportProgress("Reconciling product-category tree", 0, 0, 50);

        var allTreeRows = _productTreeRepository
            .Query(new Paging(0, 0), false)
            .ToList();

        if (allTreeRows.Count == 0)
        {
            return 0;
        }

        // Maps each tree row id to its category id, so a parent is found by tree id but sent as a
        // category id. ToDictionary throws on a duplicate row id.
        var pmnfIdById = allTreeRows.ToDictionary(t => t.Id, t => t.ProductCategoryId);

        var entries = new List<ProductTreeNodeDto>(allTreeRows.Count);

        foreach (var row in allTreeRows)
        {
            ct.ThrowIfCancellationRequested();

            // A parent id with no matching row (dangling or outside this read) leaves the parent
            // null, so the node is sent as a root rather than failing the push.
            long? parentPmnfId = null;
            if (row.ParentProductTreeId.HasValue
                && pmnfIdById.TryGetValue(row.ParentProductTreeId.Value, out var parentId))
            {
                parentPmnfId = parentId;
            }

            entries.Add(new ProductTreeNodeDto
            {
                PmnfId = row.ProductCategoryId,
                ParentPmnfId = parentPmnfId,
            });
        }

        try
        {
            // One request carries the whole tree, so the shop sees every node and parent link in a
            // single rebuild.
            var rebuildResult = await _shopClient.ProductCategories.RebuildTreeAsync(entries, ct);

            // A failed or throwing rebuild only logs and returns 0; the push goes on with the
            // later steps and the tree is left as the shop last had it.
            if (!rebuildResult.IsSuccess)
            {
                Logger.LogWarning(
                    "Rebuild product-tree failed: {Errors}",
                    string.Join("; ", rebuildResult.Errors.Select(e => e.Message)));
                return 0;
            }

            Logger.LogInformation(
                "Shop sync: rebuilt product-tree (updated={Updated}, missing={Missing}).",
                rebuildResult.Value.Updated,
                rebuildResult.Value.Missing);

            // Only the updated count is returned; the missing count reaches the log alone.
            return rebuildResult.Value.Updated;
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Rebuild product-tree threw; tree shape may drift until next push.");
            return 0;
        }
    }

    /// <summary>
    /// Reconcile every category's product-level mandatory list. The rows are grouped by
    /// category and the whole list is sent per category, so the shop's diff-replace handles
    /// add/move/remove server-side.
    /// </summary>
    private async Task<int> PushMandatoryProductsAsync(CancellationToken ct)
    {
        ReportProgress("Pushing mandatory products", 0, 0, 72);

        var rows = _mandatoryProductRepository
            .Query(new Paging(0, 0), false)
            .ToList();

        if (rows.Count == 0)
        {
            return 0;
        }

        // Grouping gives one replace call per category, so the shop swaps each category's list as
        // a whole.
        var byCategory = rows.GroupBy(m => m.ProductCategoryId).ToList();
        var totalWritten = 0;

        foreach (var group in byCategory)
        {
            ct.ThrowIfCancellationRequested();

            var category = _productCategoryRepository.Get(group.Key);
            // A category with no ExtRef, or whose part after the first pipe isn't a non-zero long,
            // has no shop id to address and is skipped without a log line.
            if (category == null || string.IsNullOrEmpty(category.ExtRef)
                || !long.TryParse(ExtractWpId(category.ExtRef), out var categoryWpId) || categoryWpId == 0)
            {
                continue;
            }

            var dtos = new List<MandatoryProductDto>();
            foreach (var entry in group)
            {
                // Each entry points at a product; send its ExtRef and id, skipping
                // products that have no ExtRef yet.
                var product = _productRepository.Get(entry.ProductId);
                // Products not yet pushed have no ExtRef and are dropped from the list, so the
                // shop's list can be shorter than the local one until they sync.
                if (product == null || string.IsNullOrEmpty(product.ExtRef))
                {
                    continue;
                }

                dtos.Add(new MandatoryProductDto
                {
                    ProductExtRef = product.ExtRef,
                    ProductPmnfId = product.Id,
                    Quantity = entry.Amount,
                    Type = entry.Type.ToString(),
                });
            }

            // A category whose products all lack ExtRefs sends nothing, so its list on the shop
            // stays as it was rather than being replaced with an empty one.
            if (dtos.Count == 0)
            {
                continue;
            }

            var syncResult = await _shopClient.MandatoryProducts.ReplaceAsync(categoryWpId, dtos, ct);
            if (!syncResult.IsSuccess)
            {
                Logger.LogWarning(
                    "Push mandatory-products for category Id={CategoryId} failed: {Errors}",
                    category.Id,
                    string.Join("; ", syncResult.Errors.Select(e => e.Message)));
                // A failed category is logged and skipped; the rest still push and only successful
                // writes are counted.
                continue;
            }

            totalWritten += syncResult.Value.Written;
        }

        Logger.LogInformation(
            "Shop sync: pushed mandatory products — {Count} entries across {Categories} categories.",
            totalWritten,
            byCategory.Count);

        return totalWritten;
    }

    /// <summary>
    /// Walk every synced ProductCategory and tell the shop to reconcile each category's
    /// product-variation matrix from its template. A dry-run is requested first; its plan
    /// token is then committed. Categories with no resolvable wp_id are silently skipped.
    /// </summary>
    private async Task<int> ApplyVariantTemplatesAsync(CancellationToken ct)
    {
        ReportProgress("Applying variant templates", 0, 0, 78);

        var categories = _productCategoryRepository
            .Query(new Paging(0, 0), false)
            .ToList();

        if (categories.Count == 0)
        {
            return 0;
        }

        var totalApplied = 0;
        var categoriesAffected = 0;

        foreach (var category in categories)
        {
            ct.ThrowIfCancellationRequested();

            // Same shop-id guard as the mandatory push: no usable wp_id means no template call and
            // no log line.
            if (string.IsNullOrEmpty(category.ExtRef)
                || !long.TryParse(ExtractWpId(category.ExtRef), out var categoryWpId)
                || categoryWpId == 0)
            {
                continue;
            }

            IValueResult<VariantTemplateDryRunDto> dryResult;
            try
            {
                // The dry-run returns the plan token the commit needs, so it must run first for
                // each category.
                dryResult = await _shopClient.VariantTemplates
                    .DryRunAsync(categoryWpId, ct);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(
                    ex,
                    "Variant-template dry-run threw for category Id={CategoryId} (wp_id={WpId}); skipping.",
                    category.Id,
                    categoryWpId);
                continue;
            }

            // A failed dry-run, or one with no value, means there is no token and no summary, so
            // the category goes no further.
            if (!dryResult.IsSuccess || dryResult.Value == null)
            {
                Logger.LogWarning(
                    "Variant-template dry-run failed for category Id={CategoryId}: {Errors}",
                    category.Id,
                    string.Join("; ", dryResult.Errors.Select(e => e.Message)));
                continue;
            }

            // Skip commit when the diff is a no-op. Cheaper than apply-and-discover.
            if (dryResult.Value.Summary.Products == 0)
            {
                continue;
            }

            IValueResult<VariantTemplateCommitDto> commitResult;
            try
            {
                commitResult = await _shopClient.VariantTemplates
                    .CommitAsync(categoryWpId, dryResult.Value.PlanToken, null, ct);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(
                    ex,
                    "Variant-template commit threw for category Id={CategoryId} (wp_id={WpId}); diff stays unapplied.",
                    category.Id,
                    categoryWpId);
                continue;
            }

            // A failed commit is logged and leaves the category out of both totals.
            if (!commitResult.IsSuccess || commitResult.Value == null)
            {
                Logger.LogWarning(
                    "Variant-template commit failed for category Id={CategoryId}: {Errors}",
                    category.Id,
                    string.Join("; ", commitResult.Errors.Select(e => e.Message)));
                continue;
            }

            totalApplied += commitResult.Value.Applied;
            categoriesAffected++;

            // The counts in this line come from the dry-run summary, while Applied comes from the
            // commit.
            Logger.LogInformation(
                "Shop sync: applied variant template for category Id={CategoryId} — "
                + "{Applied} ops (products={Products}, +{Add} ~{Update} -{Remove}).",
                category.Id,
                commitResult.Value.Applied,
                dryResult.Value.Summary.Products,
                dryResult.Value.Summary.VariationsAdd,
                dryResult.Value.Summary.VariationsUpdate,
                dryResult.Value.Summary.VariationsRemove);
        }

        // The summary line is written only when at least one commit succeeded; otherwise the step
        // ends with no log line.
        if (categoriesAffected > 0)
        {
            Logger.LogInformation(
                "Shop sync: variant-template apply finished — {Applied} ops across {Categories} categories.",
                totalApplied,
                categoriesAffected);
        }

        return totalApplied;
    }

    /// <summary>
    /// When Pegasus's storagePath is a plain filesystem path (e.g.
    /// <c>sources/my_team/M001_...jpg</c> with no scheme) and MediaRepositoryPath is configured,
    /// combine it with that root. Returns <c>null</c> for empty paths, HTTP(S) URLs, or when no
    /// root is configured, so the caller falls through to its existing branches.
    /// </summary>
    private string? ResolveLocalMediaPath(string? storagePath)
    {
        if (string.IsNullOrEmpty(storagePath))
        {
            return null;
        }

        if (storagePath.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || storagePath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var root = Option?.MediaRepositoryPath;
        if (string.IsNullOrEmpty(root))
        {
            return null;
        }

        // Forward slashes become the local separator before combining. A storagePath that is
        // already rooted makes Path.Combine drop the root and return storagePath as it is.
        return Path.Combine(root, storagePath.Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// Parser for Pegasus's free-form <c>pmnf_product_category.protection_level</c> tokens.
    /// </summary>
    private ProtectionLevel ParseProtectionLevel(string? value)
    {
        // Blank or whitespace input counts as Public without a warning; only non-empty text that
        // won't parse is logged.
        if (string.IsNullOrWhiteSpace(value))
        {
            return ProtectionLevel.Public;
        }

        // Case-insensitive; Enum.TryParse also accepts numeric strings, and for a flags type a
        // comma-separated list of names.
        if (Enum.TryParse<ProtectionLevel>(value, true, out var parsed))
        {
            return parsed;
        }

        Logger.LogWarning(
            "Unrecognised ProtectionLevel '{Value}' on pull; defaulting to Public.", value);
        return ProtectionLevel.Public;
    }

    /// <summary>
    /// Parser for Pegasus's free-form <c>pmnf_product_category.protection_methods</c> tokens.
    /// </summary>
    private ProtectionMethods ParseProtectionMethods(string? value)
    {
        // Blank input means None without a warning, matching the ProtectionLevel parser.
        if (string.IsNullOrWhiteSpace(value))
        {
            return ProtectionMethods.None;
        }

        if (Enum.TryParse<ProtectionMethods>(value, true, out var parsed))
        {
            return parsed;
        }

        Logger.LogWarning(
            "Unrecognised ProtectionMethods '{Value}' on pull; defaulting to None.", value);
        return ProtectionMethods.None;
    }

    /// <summary>
    /// Used on the push side to recover the shop's wp_id from a remembered ExtRef so we can
    /// invoke shop endpoints that take a shop-side id without re-listing the catalogue.
    /// Returns everything after the first pipe, or an empty string when there is none.
    /// </summary>
    private static string ExtractWpId(string? extRef)
    {
        if (string.IsNullOrEmpty(extRef))
        {
            return string.Empty;
        }

        var firstPipe = extRef.IndexOf('|');
        // A missing pipe or a trailing pipe both give an empty string, which long.TryParse rejects
        // at the caller. For "abc|42" the result is "42".
        if (firstPipe < 0 || firstPipe == extRef.Length - 1)
        {
            return string.Empty;
        }

        // Everything after the first pipe is kept, so "a|b|c" yields "b|c", which then fails to
        // parse as a long.
        return extRef[(firstPipe + 1)..];
    }

    /// <summary>
    /// Maps <see cref="SyncDirection"/> to the wire-string <c>syncType</c> field. The shop
    /// always runs the incremental variant.
    /// </summary>
    private static string SyncTypeWire(SyncDirection direction) => "incremental";

    /// <summary>
    /// Any value other than Push or Pull maps to "bidirectional".
    /// </summary>
    private static string SyncDirectionWire(SyncDirection direction)
        => direction switch
        {
            SyncDirection.Push => "to_shop",
            SyncDirection.Pull => "from_shop",
            _ => "bidirectional",
        };

    private void ReportProgress(string step, int done, int total, int overallPercent)
    {
        // The lock keeps step, counts and percent consistent with each other for readers of the
        // current state.
        lock (_stateLock)
        {
            _currentStep = step;
            _currentDone = done;
            _currentTotal = total;
            _currentOverallPercent = overallPercent;
        }

        // The event is raised outside the lock, so a slow or re-entrant handler can't hold up or
        // deadlock state readers.
        Progress?.Invoke(this, new ShopSyncProgressEventArgs(step, done, total, overallPercent));
    }

    private IValueResult<ShopSyncSummaryDto> Finish(ShopSyncSummaryDto summary, bool succeeded)
    {
        summary.Finished = DateTime.UtcNow;
        summary.Succeeded = succeeded;
        // Failed is the count of collected errors, not of failed items.
        summary.Failed = summary.CollectedErrors.Count;

        // Clearing the running flag and recording the result happen under the same lock, so a new
        // run can't start before this run's outcome is stored.
        lock (_stateLock)
        {
            _isRunning = false;
            _lastRunFinished = summary.Finished;
            _lastRunSucceeded = succeeded;
            // _lastError is overwritten only on a failure that has errors; a success leaves the
            // previous message in place.
            if (!succeeded && summary.CollectedErrors.Count > 0)
            {
                _lastError = summary.CollectedErrors[0].Message;
            }
        }

        return succeeded
            ? ValueResult<ShopSyncSummaryDto>.Success(summary)
            : ValueResult<ShopSyncSummaryDto>.Failure(summary.CollectedErrors);
    }

    #endregion
}
