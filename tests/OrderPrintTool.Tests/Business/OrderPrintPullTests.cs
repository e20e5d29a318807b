/*
 * Runs OrderPrintPullService against the shop served by ShopStandInFixture and checks what a pull
 * leaves in the test database. Every pull gets a freshly opened context and a service built the
 * way the service registration builds it. A further context then reads the results, so they come
 * from the database and not from entities the pull's context tracked. One test changes an item on
 * the shop between two pulls to check the incremental cursor. The other puts a failing handler in
 * front of the HTTP client to check that a failed item read leaves the stored items and the cursor
 * as they were.
 */
using Ixnezo.Application.rennovia.Common.Business.Services;
using Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Common.Integration;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Microsoft.Extensions.Logging.Abstractions;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Business;

public sealed class OrderPrintPullTests : DatabaseTestBase, IClassFixture<ShopStandInFixture>
{
    /// <summary>
    /// xUnit creates one fixture for the whole class, so both tests talk to the same shop and see
    /// each other's updates.
    /// </summary>
    private readonly ShopStandInFixture _shop;

    public OrderPrintPullTests(ShopStandInFixture shop) => _shop = shop;

    // As AddOrderPrintServices builds it, over one scope's context.
    private static OrderPrintPullService PullService(RennoViaDbContext ctx, ShopSyncClient client) => new(
        NullLogger<OrderPrintPullService>.Instance,
        client,
        new ProductCategoryRepository(ctx),
        new ProductTreeRepository(ctx),
        new ShopSyncCursorRepository(ctx),
        new OrderService(NullLogger<OrderService>.Instance, new OrderRepository(ctx), new OrderItemRepository(ctx), Mapper, new TestOption()),
        Mapper,
        new TestOption());

    [Fact]
    public async Task SecondPullReadsOnlyWhatChangedSinceTheCursor()
    {
        using var client = ShopClient(_shop.BaseUrl, _shop.ApiKey);
        using (var ctx = Open())
        {
            Assert.True((await PullService(ctx, client).PullAsync()).IsSuccess);
        }

        // The time is taken before the shop update, so orders read again by the second pull are
        // stamped after it and an order left alone stays before it.
        var afterFirstPull = DateTime.UtcNow;
        // The shop value "in-print" is expected to come back as PrintStatusEnum.InPrint once it is
        // pulled.
        var put = await client.OrderItems.UpdateAsync(1001, 5101, new OrderItemUpdateDto { PrintStatus = "in-print" }, null);
        Assert.True(put.IsSuccess);

        using (var ctx = Open())
        {
            var result = await PullService(ctx, client).PullAsync();
            Assert.True(result.IsSuccess);
            // The cursor holds the newest category stamp and the shop reads from it inclusively: category 22 comes again.
            Assert.Equal(1, result.Value.CategoriesPulled);
        }

        using (var ctx = Open())
        {
            // The changed order is read again, an unchanged older one is not.
            Assert.True(ctx.Orders.Single(o => o.ExtRef == "order|1001").LastSynced > afterFirstPull);
            // Order 1002 keeps the stamp from the first pull, which shows the second pull did not
            // read it again.
            Assert.True(ctx.Orders.Single(o => o.ExtRef == "order|1002").LastSynced < afterFirstPull);
            Assert.Equal(PrintStatusEnum.InPrint, ctx.OrderItems.Single(i => i.ExtRef == "order_item|5101").PrintStatus);
        }
    }

    [Fact]
    public async Task FailedItemReadKeepsTheStoredItemsAndTheCursor()
    {
        // The delegating handler passes every request through to a real HttpClientHandler until
        // Failing is set.
        var handler = new ItemsOfOrder1001Fail { InnerHandler = new HttpClientHandler() };
        using var http = new HttpClient(handler);
        // The client is built by hand rather than through ShopClient so that the failing handler
        // sits in its HTTP pipeline.
        using var client = new ShopSyncClient(new ShopApiOptions { BaseUrl = new Uri(_shop.BaseUrl), ApiKey = _shop.ApiKey }, http,
            retryPolicy: new DefaultRetryPolicy());
        DateTime? cursor;
        PrintStatusEnum status;
        using (var ctx = Open())
        {
            Assert.True((await PullService(ctx, client).PullAsync()).IsSuccess);
            // The cursor and the item's status are recorded after the first, successful pull so
            // they can be compared after the failing one.
            cursor = ctx.ShopSyncCursors.Single(c => c.EntityType == "order").LastSynced;
            status = ctx.OrderItems.Single(i => i.ExtRef == "order_item|5101").PrintStatus;
        }

        // The status changes on the shop before failures are switched on, so a successful item
        // read would have changed the stored value.
        Assert.True((await client.OrderItems.UpdateAsync(1001, 5101, new OrderItemUpdateDto { PrintStatus = "done-print" }, null)).IsSuccess);
        handler.Failing = true;
        using (var ctx = Open())
        {
            // The pull still reports success although the item list of order 1001 answers 503.
            Assert.True((await PullService(ctx, client).PullAsync()).IsSuccess);
        }

        using (var ctx = Open())
        {
            // Filtering on !Deleted checks the stored row that is still live, which must keep the
            // status from the first pull.
            Assert.Equal(status, ctx.OrderItems.Single(i => i.ExtRef == "order_item|5101" && !i.Deleted).PrintStatus);
            Assert.Equal(cursor, ctx.ShopSyncCursors.Single(c => c.EntityType == "order").LastSynced);
        }
    }

    /// <summary>Once <see cref="Failing"/> is set, the shop answers 503 to the item list of order 1001.</summary>
    private sealed class ItemsOfOrder1001Fail : DelegatingHandler
    {
        public bool Failing { get; set; }

        /// <summary>
        /// Only a path ending in the item list of order 1001 is refused. The order list and every
        /// other request go to the inner handler.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            Failing && request.RequestUri!.AbsolutePath.EndsWith("/orders/1001/items")
                ? Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.ServiceUnavailable))
                : base.SendAsync(request, ct);
    }
}
