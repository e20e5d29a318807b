using Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Common.Integration;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Business;

public sealed class PrintStatusSyncTests : DatabaseTestBase, IClassFixture<ShopStandInFixture>
{
    private readonly ShopStandInFixture _shop;

    public PrintStatusSyncTests(ShopStandInFixture shop) => _shop = shop;

    // As the program wires it: the queue repository over the scope's context and IShopSyncClient.OrderItems.
    private static PrintStatusSyncService SyncService(RennoViaDbContext ctx, ShopSyncClient client) =>
        new(new PrintStatusWriteQueueRepository(ctx), client.OrderItems, new OrderItemRepository(ctx));

    private IPrintStatusWriteQueueRow StoredRow(long id)
    {
        using var ctx = Open();
        return new PrintStatusWriteQueueRepository(ctx).Get(id)!;
    }

    [Fact]
    public async Task FailedWriteIsMarkedFailedAndRetryMakesItPendingAgain()
    {
        using var client = ShopClient(_shop.BaseUrl, _shop.ApiKey);
        using var ctx = Open();
        var sync = SyncService(ctx, client);
        // The shop has no item 9999 in order 1002, so it refuses the write.
        var id = sync.Enqueue(2, 1002, 9999, PrintStatusEnum.InPrint, "Stage").Value.Value;

        var drained = await sync.DrainAsync();

        Assert.Equal(id, Assert.Single(drained.Value.Failed).QueueRowId);
        Assert.Equal(PrintStatusWriteQueueState.Failed, StoredRow(id).State);

        Assert.True(sync.Retry(id).IsSuccess);
        var row = StoredRow(id);
        Assert.Equal((PrintStatusWriteQueueState.Pending, 0), (row.State, row.Attempts));
        Assert.False(sync.Retry(id + 1000).IsSuccess);
    }
}
