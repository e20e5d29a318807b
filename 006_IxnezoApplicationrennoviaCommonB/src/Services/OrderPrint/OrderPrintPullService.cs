namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;

public class OrderPrintPullService : BaseService, IOrderPrintPullService
{
    /// <summary>
    /// These names key both the sync cursors and the encoded external references, so changing them
    /// orphans the existing cursors and references.
    /// </summary>
    private const string EntityProductCategory = "product_category";
    private const string EntityOrder = "order";
    /// <summary>
    /// This is also the short-page threshold that ends the paging loops.
    /// </summary>
    private const int PageSize = 100;
    private const string OrderStatusProcessing = "processing";

    private readonly IShopSyncClient _shopClient;
    private readonly IProductCategoryRepository _categoryRepo;
    private readonly IProductTreeRepository _treeRepo;
    private readonly IShopSyncCursorRepository _cursorRepo;
    private readonly IOrderService _orderService;

    private bool _isRunning;
    private string? _currentStep;
    private int _overallPercent;
    private DateTime? _lastRunFinished;
    private bool? _lastRunSucceeded;
    private string? _lastError;

    private readonly object _stateLock = new();

    public event EventHandler<OrderPrintPullProgressEventArgs>? Progress;

    public OrderPrintPullService(
        ILogger<OrderPrintPullService> logger,
        IShopSyncClient shopClient,
        IProductCategoryRepository categoryRepo,
        IProductTreeRepository treeRepo,
        IShopSyncCursorRepository cursorRepo,
        IOrderService orderService,
        IMapper mapper,
        IOption option) : base(logger, mapper, option)
    {
        _shopClient = shopClient ?? throw new ArgumentNullException(nameof(shopClient));
        _categoryRepo = categoryRepo ?? throw new ArgumentNullException(nameof(categoryRepo));
        _treeRepo = treeRepo ?? throw new ArgumentNullException(nameof(treeRepo));
        _cursorRepo = cursorRepo ?? throw new ArgumentNullException(nameof(cursorRepo));
        _orderService = orderService ?? throw new ArgumentNullException(nameof(orderService));
    }

    public OrderPrintPullStatusDto GetStatus()
    {
        // Cursor reads sit inside the lock so the status snapshot is consistent with the step and
        // percent fields written under the same lock.
        lock (_stateLock)
        {
            IShopSyncCursor? cCategories = _cursorRepo.GetCursor(EntityProductCategory, SyncDirection.FromProd);
            IShopSyncCursor? cOrders = _cursorRepo.GetCursor(EntityOrder, SyncDirection.FromProd);
            return new OrderPrintPullStatusDto
            {
                IsRunning = _isRunning,
                CurrentStep = _currentStep,
                OverallPercent = _overallPercent,
                LastCategoriesSynced = cCategories?.LastSynced,
                LastOrdersSynced = cOrders?.LastSynced,
                LastRunFinished = _lastRunFinished,
                LastRunSucceeded = _lastRunSucceeded,
                LastError = _lastError,
            };
        }
    }

    public async Task<IValueResult<OrderPrintPullReportDto>> PullAsync(bool forceFullPull = false, CancellationToken ct = default)
    {
        lock (_stateLock)
        {
            _isRunning = true;
        }

        bool succeeded = false;
        string? error = null;
        try
        {
            IValueResult<OrderPrintPullReportDto> result = await PullCoreAsync(forceFullPull, ct);
            succeeded = result.IsSuccess;
            error = result.Errors.FirstOrDefault()?.Message;
            return result;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            throw;
        }
        finally
        {
            lock (_stateLock)
            {
                _isRunning = false;
                _lastRunFinished = DateTime.UtcNow;
                _lastRunSucceeded = succeeded;
                _lastError = error;
            }
        }
    }

    private async Task<IValueResult<OrderPrintPullReportDto>> PullCoreAsync(bool forceFullPull, CancellationToken ct)
    {
        DateTime startedAt = DateTime.UtcNow;
        // Probe upstream first so the operator gets a clear error instead of a confusing crash
        // halfway through.
        IValueResult<Integration.Itfc.Dtos.Health.PingDto> ping = await _shopClient.Health.PingAsync(ct);
        // Checking reachability first means an unreachable shop returns a single error before any
        // local data or cursor is touched.
        if (!ping.IsSuccess)
        {
            string reason = string.Join("; ", ping.Errors.Select(e => e.Message));
            Logger.LogWarning("Shop /health failed: {Reason}", reason);
            return ValueResult<OrderPrintPullReportDto>.Failure([new Error($"Cannot reach shop: {reason}", ErrorCodes.Integration.TransportError, ErrorLevelEnum.Error)]);
        }

        Logger.LogInformation(
            "OrderPrint pull starting: shop v{ApiVer} on {Site}, provider {Provider}",
            ping.Value!.ApiVersion, ping.Value.Site, ping.Value.EffectiveProvider);

        (int pulled, List<(string Child, string Parent)> parentLinks) = await PullCategoriesAsync(forceFullPull, ct);
        // Parents are linked only after every page is pulled, because a child may arrive on an
        // earlier page than its parent. Linking inline would find no parent and skip the pair.
        int linked = LinkTreeParents(parentLinks);
        (int orderCount, int itemCount) = await PullProcessingOrdersAsync(forceFullPull, ct);

        return ValueResult<OrderPrintPullReportDto>.Success(new OrderPrintPullReportDto
        {
            StartedAt = startedAt,
            FinishedAt = DateTime.UtcNow,
            CategoriesPulled = pulled,
            TreeNodesLinked = linked,
            OrdersPulled = orderCount,
            OrderItemsPulled = itemCount,
            Succeeded = true,
        });
    }

    private async Task<(int Pulled, List<(string Child, string Parent)> ParentLinks)> PullCategoriesAsync(bool forceFullPull, CancellationToken ct)
    {
        int pulled = 0;
        int page = 0;
        DateTime? mostRecent = null;
        var parentLinks = new List<(string Child, string Parent)>();
        DateTime? since = forceFullPull ? null : _cursorRepo.GetCursor(EntityProductCategory, SyncDirection.FromProd)?.LastSynced;

        while (true)
        {
            // Cancellation throws out of the loop before the cursor is set, so the next run
            // re-reads the same range.
            ct.ThrowIfCancellationRequested();

            var paging = new Paging(page: page, pageSize: PageSize);
            var filter = new ProductCategoryListQueryDto { SyncedSince = since };
            IValuesResult<ProductCategorySyncDto> batch = await _shopClient.ProductCategories.GetAsync(paging, filter, ct);

            // A failed page ends paging but keeps everything already pulled. The cursor still
            // advances if earlier pages yielded rows.
            if (!batch.IsSuccess)
            {
                Logger.LogWarning("Pull categories: {Errors}", JoinErrors(batch.Errors));
                break;
            }

            var rows = batch.Values.ToList();
            if (rows.Count == 0)
            {
                break;
            }

            foreach (ProductCategorySyncDto wire in rows)
            {
                ct.ThrowIfCancellationRequested();
                // Without an upstream reference, one is encoded from the entity name and the shop
                // id, so repeated pulls resolve to the same row.
                string extRef = string.IsNullOrEmpty(wire.ExtRef)
                    ? ExtRefBuilder.Encode(EntityProductCategory, wire.WpId)
                    : wire.ExtRef;

                // Match by external reference first, then by code, so a category created locally
                // before it carried a reference is adopted instead of duplicated. Only when both
                // miss is a fresh entity created. If a repository returns something that is not a
                // ProductCategory, the row is skipped.
                ProductCategory? existing =
                    (_categoryRepo.GetByExtRef(extRef, includeTransient: true) ??
                    (string.IsNullOrEmpty(wire.Code) ? null : _categoryRepo.GetByCode(wire.Code, includeTransient: true))) as ProductCategory ??
                    _categoryRepo.New() as ProductCategory;

                if (existing is not null)
                {
                    // An Id of 0 means the entity has not been persisted yet, so only new rows get
                    // a Created stamp and existing rows keep their original one.
                    bool wasNew = existing.Id == 0;
                    existing.Name = wire.Name ?? string.Empty;
                    existing.Code = wire.Code ?? string.Empty;
                    existing.Description = wire.Description;
                    existing.ShortDescription = wire.ShortDescription;
                    existing.SKUPrefix = wire.SkuPrefix;
                    existing.SKUPostfix = wire.SkuPostfix;
                    existing.ExtRef = extRef;
                    existing.SyncVersion = wire.SyncVersion;
                    // A missing upstream timestamp falls back to the current time, which then also
                    // feeds the cursor.
                    existing.LastSynced = wire.LastSynced ?? DateTime.UtcNow;
                    if (wasNew)
                    {
                        existing.Created = DateTime.UtcNow;
                    }

                    _categoryRepo.Update(existing);
                    pulled++;

                    // This runs after Update because the tree node stores the category's Id, which
                    // a new category only has once it has been saved. Every category gets a
                    // root-level node here, and parents are attached later.
                    EnsureTreeNodeFor(existing);

                    if (!string.IsNullOrEmpty(wire.ParentExtRef))
                    {
                        // The pair is kept as external references, not Ids, because the parent may
                        // not exist locally yet.
                        parentLinks.Add((extRef, wire.ParentExtRef));
                    }

                    // The cursor becomes the newest LastSynced seen across all pages, not the time
                    // this run ended.
                    if (existing.LastSynced is DateTime ts && (mostRecent is null || ts > mostRecent.Value))
                    {
                        mostRecent = ts;
                    }
                }
            }

            // The overall percent for categories runs from 5 up to a cap of 30. For example, 40
            // pulled gives 5 + 10 = 15, and 100 or more pulled gives 30.
            ReportProgress("Pulling product categories", pulled, pulled, 5 + Math.Min(25, pulled / 4));

            // A short page is taken as the last one. When the total is an exact multiple of 100,
            // one extra request returns no rows and ends the loop at the empty check.
            if (rows.Count < PageSize)
            {
                break;
            }
            page++;
        }

        // The cursor only advances when at least one row was processed. A failed or empty first
        // page leaves the previous cursor in place. It is set after the loop, so cancellation
        // mid-pull never moves it.
        if (pulled > 0)
        {
            _cursorRepo.SetCursor(EntityProductCategory, SyncDirection.FromProd, mostRecent ?? DateTime.UtcNow, null);
        }

        return (pulled, parentLinks);
    }

    private void EnsureTreeNodeFor(ProductCategory category)
    {
        IProductTree? existing = _treeRepo.GetByCategory(category.Id, includeTransient: true);
        if (existing is not null)
        {
            return;
        }

        IProductTree node = _treeRepo.New();
        node.ProductCategoryId = category.Id;
        node.ParentProductTreeId = null;
        node.Created = DateTime.UtcNow;
        _treeRepo.Update(node);
    }

    private int LinkTreeParents(IEnumerable<(string Child, string Parent)> pairs)
    {
        int linked = 0;
        foreach ((string childRef, string parentRef) in pairs)
        {
            IProductCategory? child = _categoryRepo.GetByExtRef(childRef, includeTransient: true);
            IProductCategory? parent = _categoryRepo.GetByExtRef(parentRef, includeTransient: true);
            if (child is null || parent is null)
            {
                continue;
            }

            IProductTree? childNode = _treeRepo.GetByCategory(child.Id, includeTransient: true);
            IProductTree? parentNode = _treeRepo.GetByCategory(parent.Id, includeTransient: true);
            if (childNode is null || parentNode is null)
            {
                continue;
            }

            // An unchanged link causes no write and is not counted, so the reported count reflects
            // only real changes.
            if (childNode.ParentProductTreeId == parentNode.Id)
            {
                continue;
            }

            childNode.ParentProductTreeId = parentNode.Id;
            // A failed link is logged and skipped so that one bad pair does not stop the remaining
            // links.
            try
            {
                _treeRepo.Update(childNode);
                linked++;
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Linking tree node '{Child}' → '{Parent}' failed: {Message}", childRef, parentRef, ex.Message);
            }
        }

        return linked;
    }

    private async Task<(int Orders, int Items)> PullProcessingOrdersAsync(bool forceFullPull, CancellationToken ct)
    {
        int orders = 0;
        int items = 0;
        int page = 0;
        bool itemsFailed = false;
        DateTime? mostRecent = null;

        // `since` is the cursor lower-bound: only orders that have been modified since the last
        // successful pull. `processing` is the status filter so we don't pull every completed
        // / refunded / cancelled order every cycle.
        IShopSyncCursor? cursor = forceFullPull ? null : _cursorRepo.GetCursor(EntityOrder, SyncDirection.FromProd);
        DateTime? since = cursor?.LastSynced;

        var query = new OrderListQueryDto
        {
            Status = OrderStatusProcessing,
            Since = since,
        };

        while (true)
        {
            ct.ThrowIfCancellationRequested();

            var paging = new Paging(page: page, pageSize: PageSize);
            IValuesResult<OrderSyncDto> batch = await _shopClient.Orders.GetAsync(paging, query, ct);

            if (!batch.IsSuccess)
            {
                Logger.LogWarning("Pull orders: {Errors}", JoinErrors(batch.Errors));
                break;
            }

            var rows = batch.Values.ToList();
            if (rows.Count == 0)
            {
                break;
            }

            foreach (OrderSyncDto wire in rows)
            {
                ct.ThrowIfCancellationRequested();
                OrderDto dto = Mapper.Map<OrderDto>(wire);
                dto.ExtRef = string.IsNullOrEmpty(wire.ExtRef)
                    ? ExtRefBuilder.Encode(EntityOrder, wire.WpId)
                    : wire.ExtRef;
                dto.LastSynced = DateTime.UtcNow;

                // If fetching the items fails, the order is skipped and the cursor is left where
                // it was, since an empty item list would delete the stored items.
                IValuesResult<OrderItemSyncDto> itemBatch = await _shopClient.OrderItems.GetAsync(wire.WpId, (string?)null, ct);
                if (!itemBatch.IsSuccess)
                {
                    Logger.LogWarning("Pull items of order '{ExtRef}': {Errors}", dto.ExtRef, JoinErrors(itemBatch.Errors));
                    itemsFailed = true;
                    continue;
                }
                List<OrderItemDto> itemsForOrder = new();
                if (itemBatch.IsSuccess)
                {
                    foreach (OrderItemSyncDto i in itemBatch.Values)
                    {
                        var itemDto = Mapper.Map<OrderItemDto>(i);
                        itemDto.ExtRef = string.IsNullOrEmpty(i.ExtRef)
                            ? ExtRefBuilder.Encode("order_item", i.WpId)
                            : i.ExtRef;
                        itemDto.LastSynced = DateTime.UtcNow;
                        // Resolve the category back to our internal ProductCategory id when we already
                        // have it locally.
                        if (!string.IsNullOrEmpty(i.ProductCategoryExtRef))
                        {
                            IProductCategory? cat = _categoryRepo.GetByExtRef(i.ProductCategoryExtRef, includeTransient: true);
                            if (cat is not null)
                            {
                                itemDto.ProductCategoryId = cat.Id;
                            }
                        }
                        itemsForOrder.Add(itemDto);
                    }
                }

                IValueResult<OrderDto> upsertResult = _orderService.UpsertOrder(dto, itemsForOrder);
                if (!upsertResult.IsSuccess)
                {
                    Logger.LogWarning(
                        "Upsert order '{ExtRef}' failed: {Errors}",
                        dto.ExtRef,
                        JoinErrors(upsertResult.Errors));
                    // A failed upsert is neither counted nor allowed to affect the newest
                    // timestamp used for the cursor.
                    continue;
                }

                orders++;
                items += itemsForOrder.Count;

                // Orders use the upstream timestamp for the cursor, while dto.LastSynced above
                // records the local pull time.
                if (wire.LastSynced is DateTime ts && (mostRecent is null || ts > mostRecent.Value))
                {
                    mostRecent = ts;
                }
            }

            ReportProgress("Pulling orders (status=processing)",
                done: orders, total: orders, overallPercent: 40 + Math.Min(55, orders / 2));

            if (rows.Count < PageSize)
            {
                break;
            }
            page++;
        }

        if (orders > 0 && !itemsFailed)
        {
            _cursorRepo.SetCursor(EntityOrder, SyncDirection.FromProd, mostRecent ?? DateTime.UtcNow, null);
        }

        return (orders, items);
    }

    private void ReportProgress(string step, int done, int total, int overallPercent)
    {
        lock (_stateLock)
        {
            _currentStep = step;
            // The stored percent is clamped to 0 to 100 for status queries. Event handlers receive
            // the value as passed in.
            _overallPercent = Math.Max(0, Math.Min(100, overallPercent));
        }
        // The event is raised outside the lock so a slow handler does not block GetStatus.
        Progress?.Invoke(this, new OrderPrintPullProgressEventArgs
        {
            Step = step,
            Done = done,
            Total = total,
            OverallPercent = overallPercent,
        });
    }

    private static string JoinErrors(IEnumerable<IError> errors) => string.Join("; ", errors.Select(e => e.Message));
}
