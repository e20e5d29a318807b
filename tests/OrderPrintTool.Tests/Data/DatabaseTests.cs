/*
 * Checks DatabaseHelper.EnsureDatabaseCreatedAndMigrated on the test database. A setup that fails
 * must throw, dropped kiosk tables must be created again, and a deleted migration marker must make
 * the protection-method upgrade run over categories that already exist. Each step opens its own
 * context, so the helper runs and the results are read on separate connections.
 */
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Helpers;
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
        // The test never creates the "missing" folder, so the database file cannot be opened there
        // and setup fails.
        using var ctx = new RennoViaDbContext("Data Source=" + Path.Combine(Dir, "missing", "x.db"));

        Assert.Throws<InvalidOperationException>(() => new DatabaseHelper(ctx).EnsureDatabaseCreatedAndMigrated());
    }

    [Fact]
    public void OpeningDatabaseWithoutKioskTablesAddsThem()
    {
        // After both kiosk tables are dropped, the helper must still return true and kiosk rows
        // must again be writable and readable.
        using (var ctx = Open())
            ctx.Database.ExecuteSqlRaw("DROP TABLE KioskShipmentPhotos; DROP TABLE KioskShipments;");

        using (var ctx = Open())
            Assert.True(new DatabaseHelper(ctx).EnsureDatabaseCreatedAndMigrated());

        WriteShipment("0811");
        using var check = Open();
        Assert.NotNull(new KioskShipmentRepository(check).GetByAggKey("0811"));
    }

    [Fact]
    public void UpgradeGivesOldRoleRulesNoPasswordFlag()
    {
        using (var ctx = Open())
        {
            ctx.ProductCategories.AddRange(
                new ProductCategory { Name = "Club", Code = "club", ProtectionLevel = ProtectionLevel.Private, ProtectionValue = "customer" },
                new ProductCategory { Name = "Safe", Code = "safe", ProtectionLevel = ProtectionLevel.Protected, ProtectionValue = "secret" });
            ctx.SaveChanges();
            // The interpolated value is sent as a parameter. Removing the marker makes the helper
            // treat this upgrade as not yet applied.
            ctx.Database.ExecuteSql($"DELETE FROM MigrationMarkers WHERE Marker = {"pcat_protection_level_v1"}");
        }

        using (var ctx = Open())
            Assert.True(new DatabaseHelper(ctx).EnsureDatabaseCreatedAndMigrated());

        using var check = Open();
        // Ordered by code, "club" (Private, customer) is expected to get Role and "safe"
        // (Protected, secret) to get Password.
        Assert.Equal(new[] { ProtectionMethods.Role, ProtectionMethods.Password },
            check.ProductCategories.OrderBy(c => c.Code).Select(c => c.ProtectionMethods));
    }

    /// <summary>
    /// Adds one shipment and its two photos through the repositories in one context, and passes the
    /// new shipment id to the photos.
    /// </summary>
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
