using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Health;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MandatoryProducts;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.SyncSessions;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Sync;

/// <summary>Orchestrates push + pull between WP-local and the remote WP-shop.</summary>
public partial class ShopSyncOrchestrator : BaseService, IShopSyncOrchestrator
{
    private readonly IShopSyncClient _shopClient;

    // Synced repositories
    private readonly IProductCategoryRepository _productCategoryRepository;
    private readonly IProductRepository _productRepository;
    private readonly IProductTreeRepository _productTreeRepository;
    private readonly IMediaRepository _mediaRepository;
    private readonly IMediaCategoryRepository _mediaCategoryRepository;
    private readonly IGlobalPropertyRepository _globalPropertyRepository;
    private readonly IMandatoryProductRepository _mandatoryProductRepository;

    // Bookkeeping repositories
    private readonly ISyncSessionRepository _syncSessionRepository;
    private readonly IShopSyncCursorRepository _cursorRepository;

    private readonly IOrderService _orderService;

    private const string EntityProductCategory = "product_category";
    private const string EntityProduct = "product";
    private const string EntityMediaCategory = "media_category";
    private const string EntityMedia = "media";
    private const string EntityGlobalProperty = "global_property";
    private const string EntityOrder = "order";

    private bool _isRunning;
    private DateTime? _lastRunStarted;
    private DateTime? _lastRunFinished;
    private bool? _lastRunSucceeded;
    private string? _lastError;
    private string? _currentStep;
    private int _currentDone;
    private int _currentTotal;
    private int _currentOverallPercent;

    public event EventHandler<ShopSyncProgressEventArgs>? Progress;
    private readonly object _stateLock = new();

    /// <summary>
    /// Takes every dependency from the DI container; a missing one fails
    /// here with an <see cref="ArgumentNullException"/> rather than inside
    /// a sync method.
    /// </summary>
    public ShopSyncOrchestrator(
        ILogger<ShopSyncOrchestrator> logger,
        IShopSyncClient shopClient,
        IProductCategoryRepository productCategoryRepository,
        IProductRepository productRepository,
        IProductTreeRepository productTreeRepository,
        IMediaRepository mediaRepository,
        IMediaCategoryRepository mediaCategoryRepository,
        IGlobalPropertyRepository globalPropertyRepository,
        IMandatoryProductRepository mandatoryProductRepository,
        ISyncSessionRepository syncSessionRepository,
        IShopSyncCursorRepository cursorRepository,
        IOrderService orderService,
        IMapper mapper,
        IOption option)
        : base(logger, mapper, option)
    {
        _shopClient = shopClient ?? throw new ArgumentNullException(nameof(shopClient));
        _productCategoryRepository = productCategoryRepository ?? throw new ArgumentNullException(nameof(productCategoryRepository));
        _productRepository = productRepository ?? throw new ArgumentNullException(nameof(productRepository));
        _productTreeRepository = productTreeRepository ?? throw new ArgumentNullException(nameof(productTreeRepository));
        _mediaRepository = mediaRepository ?? throw new ArgumentNullException(nameof(mediaRepository));
        _mediaCategoryRepository = mediaCategoryRepository ?? throw new ArgumentNullException(nameof(mediaCategoryRepository));
        _globalPropertyRepository = globalPropertyRepository ?? throw new ArgumentNullException(nameof(globalPropertyRepository));
        _mandatoryProductRepository = mandatoryProductRepository ?? throw new ArgumentNullException(nameof(mandatoryProductRepository));
        _syncSessionRepository = syncSessionRepository ?? throw new ArgumentNullException(nameof(syncSessionRepository));
        _cursorRepository = cursorRepository ?? throw new ArgumentNullException(nameof(cursorRepository));
        _orderService = orderService ?? throw new ArgumentNullException(nameof(orderService));
    }

    /// <summary>Round-trip smoke test against the remote hub.</summary>
    public async Task<IValueResult<PingDto>> TestConnectionAsync(CancellationToken ct = default)
    {
        return await _shopClient.Health.PingAsync(ct);
    }

    public ShopSyncStatusDto GetStatus()
    {
        // Status fields are read under the same lock the run uses, so a snapshot never mixes
        // values from two updates.
        lock (_stateLock)
        {
            return new ShopSyncStatusDto
            {
                IsRunning = _isRunning,
                IsConfigured = !string.IsNullOrEmpty(Mapper is null ? null : Option?.MediaRepositoryPath),
                IsEnabled = true,
                LastRunStarted = _lastRunStarted,
                LastRunFinished = _lastRunFinished,
                LastRunSucceeded = _lastRunSucceeded,
                LastError = _lastError,
                CurrentStep = _currentStep,
                CurrentProgress = _currentOverallPercent,
                CurrentDone = _currentDone,
                CurrentTotal = _currentTotal,
            };
        }
    }

    public Task<IValueResult<ShopSyncSummaryDto>> RunAsync(
        SyncDirection direction = SyncDirection.FullSync,
        CancellationToken ct = default)
        => RunAsync(direction, forceFullPull: false, ct);

    public async Task<IValueResult<ShopSyncSummaryDto>> RunAsync(
        SyncDirection direction,
        bool forceFullPull,
        CancellationToken ct = default)
    {
        var summary = new ShopSyncSummaryDto
        {
            SessionId = Guid.NewGuid().ToString("N"),
            Direction = direction,
            StartedAt = DateTime.UtcNow,
        };

        lock (_stateLock)
        {
            // A second call while a run is in progress does not wait or queue. It returns a
            // success result with a fresh summary whose counts are all zero, so callers cannot
            // tell it apart from an empty run by the result alone.
            if (_isRunning) return ValueResult<ShopSyncSummaryDto>.Success(summary);
            // The flag is set inside the same lock as the check, so only one caller can pass this
            // point until the finally block clears it.
            _isRunning = true;
        }

        var orderSnapshot = new List<OrderSnapshot>();

        SyncSession? session = null;
        try
        {
            Log(LogLevel.Information, "Shop sync starting ({Direction}, forceFull={Full})", direction, forceFullPull);
            // The last argument is an overall percentage. The steps report fixed points: push
            // 5–10, category pull 70–75, product pull 80–85, done 100.
            ReportProgress("Initializing", 0, 0, 0);

            try
            {
                // Session bookkeeping is best-effort. If Start throws, session stays null and the
                // run continues without recording a session.
                session = _syncSessionRepository.Start();
                Log(LogLevel.Information, "Started sync session {SessionId}", session.Id);
            }
            catch (Exception ex)
            {
                Log(LogLevel.Warning, ex, "Failed to start sync session");
            }

            if (direction is SyncDirection.Push or SyncDirection.FullSync)
            {
                try
                {
                    orderSnapshot = OrderSnapshot.Capture(_orderService);
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Warning, ex, "Order snapshot failed (non-fatal, push may still succeed).");
                }

                // Each step catches its own failure and logs it, so a failed push still lets the
                // pulls run. Cancellation is rethrown so the outer handler marks the run as
                // cancelled.
                try { summary.ProductCategoriesPushed = await PushProductCategoriesAsync(ct); summary.RecordsPushed += summary.ProductCategoriesPushed; }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex) { Log(LogLevel.Warning, ex, "Push product categories failed."); }
            }

            if (direction is SyncDirection.PullReference or SyncDirection.FullSync)
            {
                // Categories are pulled before products because product rows resolve their
                // ProductCategoryId through category ext_refs already stored locally.
                try { summary.ProductCategoriesPulled = await PullProductCategoriesAsync(forceFullPull, ct); summary.RecordsPulled += summary.ProductCategoriesPulled; }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex) { Log(LogLevel.Warning, ex, "Pull product categories failed."); }

                try { summary.ProductsPulled = await PullProductsAsync(forceFullPull, ct); summary.RecordsPulled += summary.ProductsPulled; }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex) { Log(LogLevel.Warning, ex, "Pull products failed."); }
            }

            summary.FinishedAt = DateTime.UtcNow;
            // This is reached even when individual steps failed and were only logged.
            // LastRunSucceeded therefore means "not aborted or cancelled", not "every step
            // succeeded".
            lock (_stateLock) { _lastRunSucceeded = true; _lastError = null; }

            if (session is not null)
            {
                try
                {
                    session.EndedAt = summary.FinishedAt;
                    session.Success = true;
                    session.RecordsPushed = summary.RecordsPushed;
                    session.RecordsPulled = summary.RecordsPulled;
                    session.Errors = null;
                    _syncSessionRepository.Update(session);
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Warning, ex, "Failed to close sync session");
                }
            }

            Log(
                LogLevel.Information,
                "Shop sync finished in {Duration}ms · pushed={Pushed} · pulled={Pulled}",
                (int)((summary.FinishedAt.Value - summary.StartedAt).TotalMilliseconds),
                summary.RecordsPushed,
                summary.RecordsPulled);
            ReportProgress("Done", 100, 100, 100);

            return ValueResult<ShopSyncSummaryDto>.Success(summary);
        }
        catch (OperationCanceledException)
        {
            // FinishedAt is not set on this path, so the finally block falls back to the current
            // time for _lastRunFinished.
            lock (_stateLock) { _lastRunSucceeded = false; _lastError = "Cancelled"; }
            if (session is not null)
            {
                try
                {
                    session.EndedAt = DateTime.UtcNow;
                    session.Success = false;
                    _syncSessionRepository.Update(session);
                }
                catch { /* best-effort cleanup */ }
            }
            // Rethrown rather than returned as a failure result, so callers see the cancellation
            // itself.
            throw;
        }
        catch (Exception ex)
        {
            Log(LogLevel.Error, ex, "Shop sync aborted with error");
            summary.FinishedAt = DateTime.UtcNow;
            lock (_stateLock) { _lastRunSucceeded = false; _lastError = ex.Message; }

            if (session is not null)
            {
                try
                {
                    session.EndedAt = summary.FinishedAt;
                    session.Success = false;
                    session.RecordsPushed = summary.RecordsPushed;
                    session.RecordsPulled = summary.RecordsPulled;
                    session.Errors = ex.Message;
                    _syncSessionRepository.Update(session);
                }
                catch (Exception cleanupEx)
                {
                    Log(LogLevel.Warning, cleanupEx, "Failed to record sync session failure");
                }
            }

            return ValueResult<ShopSyncSummaryDto>.Failure(summary, ex);
        }
        finally
        {
            lock (_stateLock)
            {
                _isRunning = false;
                // The fallback covers the cancelled path, where summary.FinishedAt is still null.
                _lastRunFinished = summary.FinishedAt ?? DateTime.UtcNow;
                _currentStep = null;
            }
        }
    }

    /// <summary>
    /// Pushes locally created product categories to the shop, page by page
    /// in name order.
    /// </summary>
    private async Task<int> PushProductCategoriesAsync(CancellationToken ct)
    {
        ReportProgress("Pushing product categories to shop", 0, 0, 5);

        int pushed = 0;
        int page = 0;
        const int pageSize = 100;

        while (true)
        {
            ct.ThrowIfCancellationRequested();

            var paging = new Paging(page, pageSize);
            var list = _productCategoryRepository.Get(paging, sortByColumn: "Name", sortAscending: true);

            foreach (var entity in list.Values.ToList())
            {
                ct.ThrowIfCancellationRequested();

                // Only categories whose ext_ref carries the `local-*` prefix
                // are pushed.
                var existingExtRef = string.IsNullOrEmpty(entity.ExtRef)
                    ? null
                    : entity.ExtRef;
                // Rows without an ext_ref are never pushed, and neither are rows whose ext_ref
                // lacks the prefix. The comparison is ordinal, so the prefix is case-sensitive.
                if (existingExtRef is null || !existingExtRef.StartsWith("local-", StringComparison.Ordinal))
                {
                    continue;
                }

                if (entity is not IProductCategory productCategory)
                {
                    continue;
                }

                int? parentId = null;
                if (!string.IsNullOrEmpty(productCategory.ParentExtRef))
                {
                    // An undecodable parent ext_ref gives a null parent id rather than skipping
                    // the category.
                    parentId = ExtRefBuilder.TryDecode(productCategory.ParentExtRef, out var parentWpId)
                        ? (int?)parentWpId
                        : null;
                }

                // The id decoded from the category's own ext_ref is passed on as a long; null when
                // decoding fails.
                var int64WpId = ExtRefBuilder.TryDecode(existingExtRef, out var localWpId)
                    ? localWpId
                    : (long?)null;
                var (dto, wpId) = SyncDtoMappings.ForProductCategory(productCategory, parentId, int64WpId);

                try
                {
                    var response = await _shopClient.ProductCategories.PushAsync(dto, ct);
                    // Only successful responses count toward the pushed total. A failed response
                    // is neither logged nor counted.
                    if (response.IsSuccess)
                    {
                        pushed++;
                    }
                }
                catch (Exception ex)
                {
                    // A failed push of one category is logged and the loop moves on to the next
                    // one.
                    Logger.LogWarning(ex, "Push product category {ExtRef} failed", existingExtRef);
                }
            }

            // Paging stops on a short page. When the total is an exact multiple of 100, one extra
            // empty page is fetched before the loop ends.
            if (list.Values.Count < pageSize) break;
            page++;
        }

        ReportProgress("Pushing product categories to shop", pushed, pushed, 10);
        Logger.LogInformation("Shop sync: pushed {Count} product categories.", pushed);
        return pushed;
    }

    private async Task<int> PullProductCategoriesAsync(bool forceFullPull, CancellationToken ct)
    {
        ReportProgress("Pulling product categories from shop", 0, 0, 70);

        int pulled = 0;
        int page = 0;
        DateTime? mostRecent = null;

        // With forceFullPull the saved cursor is ignored and since stays null, so every category
        // is requested. The cursor is still written afterwards.
        var cursor = forceFullPull ? null : _cursorRepository.GetCursor(EntityProductCategory, SyncDirection.PullReference);
        var since = cursor?.LastSynced;

        // Two-pass approach: first build/update local rows, defer the
        // tree→tree parent_product_tree_id link until every product_tree row
        // exists locally. With page size of 100 a parent on page 3 isn't in
        // the local DB while processing the child on page 1, so a single-pass
        // link would silently no-op for any cross-page parent.
        var parentLinks = new List<(string ChildExtRef, string ParentExtRef)>();

        while (true)
        {
            ct.ThrowIfCancellationRequested();

            var paging = new Paging(page, 100);
            var query = new ProductCategoryListQueryDto
            {
                // Include soft-deleted rows so a "deleted" event on the shop
                // actually arrives as an update.
                IncludeDeleted = true,
                SyncedSince = since,
            };

            var page1 = await _shopClient.ProductCategories.GetAsync(paging, query, ct);
            if (!page1.IsSuccess)
            {
                Logger.LogWarning("Pull categories: {Errors}", string.Join("; ", page1.Errors.Select(e => e.Message)));
                // A failed page ends the loop but keeps the work done on earlier pages. Those rows
                // still advance the cursor below.
                break;
            }

            var rows = page1.Values.ToList();
            if (rows.Count == 0) break;

            foreach (var dto in rows)
            {
                ct.ThrowIfCancellationRequested();

                // When the shop sends no ext_ref, one is built from the entity name and the shop
                // id. Later runs can then find the row by ext_ref.
                var extRef = string.IsNullOrEmpty(dto.ExtRef)
                    ? ExtRefBuilder.Encode(EntityProductCategory, dto.WpId)
                    : dto.ExtRef;

                // Lookup order: ext_ref first, then code, and only then a new row. A local row
                // with a matching code is adopted and receives the shop's ext_ref. Soft-deleted
                // rows are included so they get updated rather than duplicated.
                var existing = (_productCategoryRepository.GetByExtRef(extRef, includeDeleted: true)
                    ?? (string.IsNullOrEmpty(dto.Code) ? null : _productCategoryRepository.GetByCode(dto.Code, includeDeleted: true))) as ProductCategory
                    ?? _productCategoryRepository.New() as ProductCategory;

                // Reached only if the repository hands back a type other than ProductCategory.
                // Such a row is silently skipped.
                if (existing is null) continue;

                // An Id of 0 marks a row that is not yet persisted. Only those get a Created
                // timestamp.
                var isNew = existing.Id == 0;
                existing.Name = dto.Name ?? string.Empty;
                existing.Code = dto.Code ?? string.Empty;
                existing.Description = dto.Description;
                existing.ShortDescription = dto.ShortDescription;
                existing.SKUPrefix = dto.SkuPrefix;
                existing.SKUPostfix = dto.SkuPostfix;
                existing.ProtectionLevel = ParseProtectionLevel(dto.ProtectionLevel);
                existing.ProtectionMethods = ParseProtectionMethods(dto.ProtectionMethods);
                existing.ProtectionValue = dto.ProtectionValue;
                existing.ExtRef = extRef;
                existing.SyncVersion = dto.SyncVersion;
                // A missing shop timestamp falls back to the current time, and that value also
                // feeds the cursor below.
                existing.LastSynced = dto.LastSynced ?? DateTime.UtcNow;
                if (isNew) existing.Created = DateTime.UtcNow;

                _productCategoryRepository.Update(existing);
                pulled++;

                // Queue the parent link; run it after the full import pass so
                // the lookup sees every row even when parent and child straddle
                // a Paging page boundary.
                EnsureTreeNodeFor(existing);
                if (!string.IsNullOrEmpty(dto.ParentExtRef))
                {
                    parentLinks.Add((extRef, dto.ParentExtRef));
                }

                // The cursor becomes the newest LastSynced seen in this run. For example, rows
                // stamped 10:00 and 10:05 set it to 10:05, and the next run asks for rows synced
                // since then.
                if (existing.LastSynced is { } last && (mostRecent is null || last > mostRecent))
                    mostRecent = last;
            }

            ReportProgress("Pulling product categories from shop", pulled, pulled, 75);
            // Same short-page stop rule as the push, with the page size written inline as 100.
            if (rows.Count < 100) break;
            page++;
        }

        // The links run only after every page is imported, so each parent category and its tree
        // node already exist locally.
        if (parentLinks.Count > 0)
        {
            try
            {
                LinkProductTreeParents(parentLinks);
            }
            catch (Exception ex)
            {
                // A missed parent leaves the child top-level until the next
                // run; don't fail the whole pull for it.
                Logger.LogWarning(ex, "Linking product-tree parents failed (non-fatal).");
            }
        }

        // The cursor is left unchanged when nothing was pulled, so an empty or failed run does not
        // skip any rows next time.
        if (pulled > 0)
        {
            _cursorRepository.SetCursor(EntityProductCategory, SyncDirection.PullReference, mostRecent ?? DateTime.UtcNow);
        }

        Logger.LogInformation("Shop sync: pulled {Count} product categories.", pulled);
        return pulled;
    }

    private void EnsureTreeNodeFor(ProductCategory category)
    {
        // includeDeleted keeps a soft-deleted node from being shadowed by a second, new node.
        var existing = _productTreeRepository.GetByCategory(category.Id, includeDeleted: true);
        if (existing is not null) return;

        var node = _productTreeRepository.New();
        node.ProductCategoryId = category.Id;
        node.ParentProductTreeId = null;
        node.Created = DateTime.UtcNow;
        _productTreeRepository.Update(node);
    }

    /// <summary>
    /// Second-pass link: for each (child, parent) ext_ref pair from the pull,
    /// set the child category's tree node <c>ParentProductTreeId</c> to the
    /// parent category's tree node. Idempotent — only writes the row when the
    /// new value differs from the persisted one.
    /// </summary>
    private void LinkProductTreeParents(IEnumerable<(string ChildExtRef, string ParentExtRef)> pairs)
    {
        int linked = 0;
        foreach (var (childExtRef, parentExtRef) in pairs)
        {
            var child = _productCategoryRepository.GetByExtRef(childExtRef, includeDeleted: true);
            var parent = _productCategoryRepository.GetByExtRef(parentExtRef, includeDeleted: true);
            // Pairs whose child or parent cannot be found are skipped. The child's node then keeps
            // its existing parent, or stays top-level if newly created.
            if (child is null || parent is null) continue;

            var childNode = _productTreeRepository.GetByCategory(child.Id, includeDeleted: true);
            var parentNode = _productTreeRepository.GetByCategory(parent.Id, includeDeleted: true);
            if (childNode is null || parentNode is null) continue;

            // Writes only on change, so rerunning the link pass is idempotent.
            if (childNode.ParentProductTreeId != parentNode.Id)
            {
                childNode.ParentProductTreeId = parentNode.Id;
                try
                {
                    _productTreeRepository.Update(childNode);
                    linked++;
                }
                catch (Exception ex)
                {
                    // A failed write is logged and the remaining pairs are still processed. Only
                    // successful writes are counted.
                    Logger.LogWarning(
                        "Linking product-tree node '{Child}' → '{Parent}' failed: {Message}",
                        childExtRef, parentExtRef, ex.Message);
                }
            }
        }
        Logger.LogInformation("Shop sync: linked {Count} product-tree parents.", linked);
    }

    private async Task<int> PullProductsAsync(bool forceFullPull, CancellationToken ct)
    {
        ReportProgress("Pulling products from shop", 0, 0, 80);

        int pulled = 0;
        int page = 0;
        DateTime? mostRecent = null;

        var cursor = forceFullPull ? null : _cursorRepository.GetCursor(EntityProduct, SyncDirection.PullReference);
        var since = cursor?.LastSynced;

        // With no cursor the query is null, so the client is asked for all products without a
        // SyncedSince filter.
        var query = since is null
            ? null
            : new ProductListQueryDto { SyncedSince = since };

        while (true)
        {
            ct.ThrowIfCancellationRequested();

            var page1 = await _shopClient.Products.GetAsync(new Paging(page, 100), query, ct);
            if (!page1.IsSuccess)
            {
                Logger.LogWarning("Pull products: {Errors}", string.Join("; ", page1.Errors.Select(e => e.Message)));
                break;
            }

            var rows = page1.Values.ToList();
            if (rows.Count == 0) break;

            foreach (var dto in rows)
            {
                ct.ThrowIfCancellationRequested();

                var extRef = string.IsNullOrEmpty(dto.ExtRef)
                    ? ExtRefBuilder.Encode(EntityProduct, dto.WpId)
                    : dto.ExtRef;

                var existing = (_productRepository.GetByExtRef(extRef, includeDeleted: true)
                    ?? (string.IsNullOrEmpty(dto.Code) ? null : _productRepository.GetByCode(dto.Code, includeDeleted: true))) as Product
                    ?? _productRepository.New() as Product;

                // Reached only if the repository returns a non-Product type. Such a row is
                // skipped.
                if (existing is null) continue;

                var isNew = existing.Id == 0;
                existing.Name = dto.Name ?? string.Empty;
                // Unlike categories, an empty shop code falls back to the ext_ref rather than an
                // empty string, so every product ends up with a non-empty Code.
                existing.Code = string.IsNullOrEmpty(dto.Code) ? extRef : dto.Code;
                // An empty SKU is stored as null rather than as an empty string.
                existing.SKU = string.IsNullOrEmpty(dto.Sku) ? null : dto.Sku;
                existing.Price = dto.Price;
                existing.ShortDescription = dto.ShortDescription;
                existing.Description = dto.Description;
                existing.ExtRef = extRef;
                existing.SyncVersion = dto.SyncVersion;
                existing.LastSynced = dto.LastSynced ?? DateTime.UtcNow;
                // ProductCategoryId stays as-is unless the shop sends a category
                // ext_ref we can resolve locally.
                if (!string.IsNullOrEmpty(dto.ProductCategoryExtRef))
                {
                    var parent = _productCategoryRepository.GetByExtRef(dto.ProductCategoryExtRef, includeDeleted: true);
                    if (parent is not null) existing.ProductCategoryId = parent.Id;
                }
                // New rows get Created and existing rows get Changed. Categories above set only
                // Created.
                if (isNew) existing.Created = DateTime.UtcNow; else existing.Changed = DateTime.UtcNow;

                try
                {
                    // Each product is saved on its own. A failure skips that product, leaves it
                    // out of the count, and keeps its timestamp out of the cursor.
                    _productRepository.Update(existing);
                    pulled++;
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("Pull product '{Code}' (wp_id={WpId}) failed: {Message}", existing.Code, dto.WpId, ex.Message);
                    continue;
                }

                if (existing.LastSynced is { } last && (mostRecent is null || last > mostRecent))
                    mostRecent = last;
            }

            ReportProgress("Pulling products from shop", pulled, pulled, 85);
            if (rows.Count < 100) break;
            page++;
        }

        // As with categories, the cursor moves only when at least one product was saved.
        if (pulled > 0)
        {
            _cursorRepository.SetCursor(EntityProduct, SyncDirection.PullReference, mostRecent ?? DateTime.UtcNow);
        }

        Logger.LogInformation("Shop sync: pulled {Count} products.", pulled);
        return pulled;
    }
}
