using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Helpers;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Microsoft.EntityFrameworkCore;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Data;

public sealed class DatabaseTests : DatabaseTestBase
{
    [Fact]
    public void HelperThrowsWhenSchemaSetupFails()
    {
        using var ctx = new RennoViaDbContext("Data Source=" + Path.Combine(Dir, "missing", "x.db"));

        Assert.Throws<InvalidOperationException>(() => new DatabaseHelper(ctx).EnsureDatabaseCreatedAndMigrated());
    }

    [Fact]
    public void OrderWithItemsReadsBack()
    {
        long orderId;
        using (var ctx = Open())
        {
            var orders = new OrderRepository(ctx);
            var items = new OrderItemRepository(ctx);
            var order = orders.New();
            order.OrderNumber = "1001";
            order.Status = OrderStatus.Processing;
            orders.Update(order);
            orderId = order.Id;
            foreach (var code in new[] { "A", "B" })
            {
                var item = items.New();
                item.OrderId = orderId;
                item.Name = "Photo " + code;
                item.Code = code;
                items.Update(item);
            }
        }

        using (var ctx = Open())
        {
            Assert.Equal("1001", new OrderRepository(ctx).Get(orderId)!.OrderNumber);
            var codes = new OrderItemRepository(ctx).GetByOrder(orderId).Select(i => i.Code).OrderBy(c => c).ToList();
            Assert.Equal(new[] { "A", "B" }, codes);
        }
    }

    [Fact]
    public void KioskShipmentWithPhotosReadsBackByAggregationKey()
    {
        WriteShipment("AC4NM2RV");

        using var ctx = Open();
        var shipment = new KioskShipmentRepository(ctx).GetByAggKey("AC4NM2RV");
        Assert.NotNull(shipment);
        Assert.Equal(KioskShipmentStatus.AwaitingConfirmation, shipment.Status);
        var photos = new KioskShipmentPhotoRepository(ctx).GetPhotos(shipment.Id, Paging.NoPaging);
        Assert.Equal(new[] { 0, 1 }, photos.Select(p => p.PhotoIndex));
        Assert.Equal(2, photos[1].Copies);
    }

    [Fact]
    public void OpeningDatabaseWithoutKioskTablesAddsThem()
    {
        using (var ctx = Open())
            ctx.Database.ExecuteSqlRaw("DROP TABLE KioskShipmentPhotos; DROP TABLE KioskShipments;");

        using (var ctx = Open())
            Assert.True(new DatabaseHelper(ctx).EnsureDatabaseCreatedAndMigrated());

        WriteShipment("0811");
        using var check = Open();
        Assert.NotNull(new KioskShipmentRepository(check).GetByAggKey("0811"));
    }

    private void WriteShipment(string aggKey)
    {
        using var ctx = Open();
        var id = new KioskShipmentRepository(ctx).Add(new KioskShipment
        {
            AggregationKey = aggKey,
            Status = KioskShipmentStatus.AwaitingConfirmation,
            ArchiveFolderPath = "/archive/" + aggKey,
            PhotoCount = 2,
        });
        new KioskShipmentPhotoRepository(ctx).AddRange(new[]
        {
            new KioskShipmentPhoto { ShipmentId = id, PhotoIndex = 1, OriginalFileName = "b.jpg", Copies = 2 },
            new KioskShipmentPhoto { ShipmentId = id, PhotoIndex = 0, OriginalFileName = "a.jpg", Copies = 1 },
        });
    }
}
