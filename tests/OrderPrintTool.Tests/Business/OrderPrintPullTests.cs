using Ixnezo.Application.rennovia.Common.Business.Services;
using Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Common.Integration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Microsoft.Extensions.Logging.Abstractions;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Business;

public sealed class OrderPrintPullTests : DatabaseTestBase, IClassFixture<ShopStandInFixture>
{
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
    public async Task PullStoresCategoriesTreeOrdersAndItems()
    {
        using var client = ShopClient(_shop.BaseUrl, _shop.ApiKey);
        using (var ctx = Open())
        {
            var service = PullService(ctx, client);
            var result = await service.PullAsync();

            Assert.True(result.IsSuccess);
            Assert.Equal((6, 4, 3, 5), (result.Value.CategoriesPulled, result.Value.TreeNodesLinked, result.Value.OrdersPulled, result.Value.OrderItemsPulled));
            Assert.True(service.GetStatus() is { IsRunning: false, LastRunSucceeded: true, LastError: null });
        }

        using (var ctx = Open())
        {
            var canvas = ctx.ProductCategories.Single(c => c.ExtRef == "product_category|10");
            var canvas3040 = ctx.ProductCategories.Single(c => c.ExtRef == "product_category|11");
            var parentNode = ctx.ProductTrees.Single(t => t.ProductCategoryId == canvas.Id);
            Assert.Equal(parentNode.Id, ctx.ProductTrees.Single(t => t.ProductCategoryId == canvas3040.Id).ParentProductTreeId);

            var order = ctx.Orders.Single(o => o.ExtRef == "order|1001");
            Assert.Equal("2026-1001", order.OrderNumber);
            var item = ctx.OrderItems.Single(i => i.ExtRef == "order_item|5101");
            Assert.Equal(order.Id, item.OrderId);
            Assert.Equal(canvas3040.Id, item.ProductCategoryId);
            Assert.Equal(2, ctx.OrderItems.Count(i => i.OrderId == order.Id));
        }
    }

    [Fact]
    public async Task SecondPullReadsOnlyWhatChangedSinceTheCursor()
    {
        using var client = ShopClient(_shop.BaseUrl, _shop.ApiKey);
        using (var ctx = Open())
        {
            Assert.True((await PullService(ctx, client).PullAsync()).IsSuccess);
        }

        var afterFirstPull = DateTime.UtcNow;
        var put = await client.OrderItems.UpdateAsync(1001, 5101, new OrderItemUpdateDto { PrintStatus = "in-print" }, null);
        Assert.True(put.IsSuccess);

        using (var ctx = Open())
        {
            var result = await PullService(ctx, client).PullAsync();
            Assert.True(result.IsSuccess);
            Assert.True(result.Value.CategoriesPulled < 6);
        }

        using (var ctx = Open())
        {
            // The changed order is read again, an unchanged older one is not.
            Assert.True(ctx.Orders.Single(o => o.ExtRef == "order|1001").LastSynced > afterFirstPull);
            Assert.True(ctx.Orders.Single(o => o.ExtRef == "order|1002").LastSynced < afterFirstPull);
            Assert.Equal(PrintStatusEnum.InPrint, ctx.OrderItems.Single(i => i.ExtRef == "order_item|5101").PrintStatus);
        }
    }

    [Fact]
    public async Task UnreachableShopGivesErrorResult()
    {
        // A port that was free a moment ago: nothing answers there.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var client = ShopClient($"http://127.0.0.1:{port}/wp-json/pmnf-sync-api/v1/", _shop.ApiKey);
        using var ctx = Open();
        var service = PullService(ctx, client);

        var result = await service.PullAsync();

        Assert.False(result.IsSuccess);
        Assert.NotEmpty(result.Errors);
        Assert.True(service.GetStatus() is { IsRunning: false, LastRunSucceeded: false, LastError: not null });
        Assert.Empty(ctx.ShopSyncCursors);
    }
}
