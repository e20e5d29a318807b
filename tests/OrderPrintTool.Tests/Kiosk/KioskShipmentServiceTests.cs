/*
 * Runs KioskShipmentService against a migrated temp SQLite database and the ShopStandInFixture
 * shop, using real JPEG files in a temp input folder. Each call builds a new service over a
 * freshly opened context, as one DI scope would, while the shop client, the options and the
 * in-flight registry stay the same for the whole test. A shipment is created from files, confirmed
 * by a GET on its confirm URL, and then moved on by DrainConfirmedAsync, whose value is the count
 * these tests check after each drain.
 */
using Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Common.Integration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;
using Microsoft.Extensions.Logging.Abstractions;
using OrderPrintTool.Tests.Support;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace OrderPrintTool.Tests.Kiosk;

public sealed class KioskShipmentServiceTests : DatabaseTestBase, IClassFixture<ShopStandInFixture>
{
    private readonly ShopStandInFixture _shop;
    private readonly ShopSyncClient _client;
    private readonly KioskOptions _options;
    /// <summary>
    /// One registry for the test instance, passed to every service that Service builds.
    /// </summary>
    private readonly KioskInFlightRegistry _inFlight = new();

    public KioskShipmentServiceTests(ShopStandInFixture shop)
    {
        _shop = shop;
        _client = ShopClient(shop.BaseUrl, shop.ApiKey);
        // The folders sit under the base class's temp Dir. Only the input folder is created here;
        // the archive and scanner folders are not.
        _options = new KioskOptions
        {
            InputWatchFolder = Directory.CreateDirectory(Path.Combine(Dir, "in")).FullName,
            ArchiveRoot = Path.Combine(Dir, "archive"),
            ScannerOutputFolder = Path.Combine(Dir, "scanner"),
            ConfirmBaseUrl = shop.BaseUrl + "kiosk/confirm/",
        };
    }

    // As the program registers it (scoped): one service over one scope's context.
    private KioskShipmentService Service(RennoViaDbContext ctx, IIdGenerator<string>? keys = null) => new(
        NullLogger<KioskShipmentService>.Instance, Mapper, new TestOption(), _options,
        new KioskShipmentRepository(ctx), new KioskShipmentPhotoRepository(ctx), _client, _inFlight, keys);

    /// <summary>
    /// Writes blank 80x60 JPEGs named photo1.jpg onward into the input folder and creates one
    /// shipment from them. When keys is given, it replaces the service's key generator.
    /// </summary>
    private async Task<KioskShipmentDto> CreateAsync(int photos, IIdGenerator<string>? keys = null)
    {
        var files = Enumerable.Range(1, photos).Select(i => Path.Combine(_options.InputWatchFolder, $"photo{i}.jpg")).ToList();
        foreach (var file in files)
        {
            using var image = new Image<Rgb24>(80, 60);
            image.SaveAsJpeg(file);
        }

        using var ctx = Open();
        // The result must succeed; on failure its error messages become the assertion message.
        var result = await Service(ctx, keys).CreateShipmentAsync(files, null);
        Assert.True(result.IsSuccess, string.Join("; ", result.Errors.Select(e => e.Message)));
        return result.Value!;
    }

    /// <summary>
    /// Runs one drain in a context of its own and returns its count.
    /// </summary>
    private async Task<int> DrainAsync()
    {
        using var ctx = Open();
        var result = await Service(ctx).DrainConfirmedAsync();
        Assert.True(result.IsSuccess);
        return result.Value!.Value;
    }

    /// <summary>
    /// Confirms the shipment by a plain GET on its confirm URL; any non-success status throws and
    /// fails the test.
    /// </summary>
    private async Task ConfirmAtShopAsync(string confirmUrl)
    {
        using var http = new HttpClient();
        (await http.GetAsync(confirmUrl)).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task ShipmentIsArchivedConfirmedAndStagedWithItsCopies()
    {
        var shipment = await CreateAsync(2);

        // Creating a shipment moves the files out of the input folder and into the archive, with a
        // thumbnail for each photo.
        Assert.Empty(Directory.GetFiles(_options.InputWatchFolder));
        Assert.All(shipment.Photos, p => Assert.True(File.Exists(p.LocalOriginalPath) && File.Exists(p.ThumbnailPath)));
        Assert.StartsWith(_options.ArchiveRoot, shipment.ArchiveFolderPath);
        Assert.Equal(KioskShipmentStatus.AwaitingConfirmation, shipment.Status);
        Assert.Equal(_options.ConfirmBaseUrl + shipment.AggregationKey, shipment.ConfirmUrl);
        Assert.True(KioskAggKey.IsCanonical(shipment.AggregationKey));
        // No drain happens before confirmation, so the count is 0.
        Assert.Equal(0, await DrainAsync());

        // copies=2,1 asks for two copies of the first photo and one of the second. Staging
        // therefore writes 2 + 1 = 3 files to the scanner folder and stores the copies per photo
        // in PhotoIndex order.
        await ConfirmAtShopAsync(shipment.ConfirmUrl + "?copies=2,1");
        Assert.Equal(1, await DrainAsync());

        Assert.Equal(3, Directory.GetFiles(_options.ScannerOutputFolder).Length);
        Assert.Equal("staged", (await _client.Kiosk.GetAsync(shipment.AggregationKey)).Value!.Status);
        using var ctx = Open();
        Assert.Equal(KioskShipmentStatus.Staged, ctx.KioskShipments.Single(s => s.Id == shipment.Id).Status);
        Assert.Equal(new[] { 2, 1 }, ctx.KioskShipmentPhotos.Where(p => p.ShipmentId == shipment.Id).OrderBy(p => p.PhotoIndex).Select(p => p.Copies));
    }

    [Fact]
    public async Task ReserveOfATakenKeyRetriesWithANewKey()
    {
        // TAKEN001 is reserved at the shop directly, so the service's first key collides and it
        // must take the next one from Keys.
        Assert.True((await _client.Kiosk.ReserveAggregationAsync(new KioskAggregationReserveDto { AggKey = "TAKEN001", PhotoCount = 1 })).IsSuccess);

        var shipment = await CreateAsync(1, new Keys("TAKEN001", "FREE0001"));

        Assert.Equal("FREE0001", shipment.AggregationKey);
    }

    [Fact]
    public async Task DrainFailingPastItsAttemptsNeedsAttentionUntilAcknowledged()
    {
        // With two attempts allowed, deleting the archived original makes every drain fail. After
        // the first failure the shipment does not yet need attention; after the second the shop
        // lists it as failed, and locally it appears with Attempts 2 until it is acknowledged.
        _options.MaxDrainAttempts = 2;
        var shipment = await CreateAsync(1);
        await ConfirmAtShopAsync(shipment.ConfirmUrl);
        File.Delete(shipment.Photos[0].LocalOriginalPath);

        Assert.Equal(0, await DrainAsync());
        using (var ctx = Open())
            Assert.Equal(0, (await Service(ctx).GetAttentionCountAsync()).Value!.Value);
        Assert.Equal(0, await DrainAsync());

        Assert.Equal("failed", (await _client.Kiosk.GetAsync(shipment.AggregationKey)).Value!.Status);
        using (var ctx = Open())
        {
            var attention = Assert.Single((await Service(ctx).GetAttentionShipmentsAsync()).Values);
            Assert.Equal((shipment.Id, 2), (attention.Id, attention.Attempts));
            Assert.NotNull(attention.LastDrainError);
            Assert.True((await Service(ctx).AcknowledgeAsync(shipment.Id)).IsSuccess);
            Assert.Equal(0, (await Service(ctx).GetAttentionCountAsync()).Value!.Value);
        }
    }

    [Fact]
    public async Task ShipmentAwaitingPastItsTimeIsAbandoned()
    {
        // A time-to-live of zero hours makes a fresh unconfirmed shipment overdue at once. The
        // first drain abandons it: the shop reports abandoned and the local status becomes
        // Cancelled.
        _options.AwaitingTtlHours = 0;
        var shipment = await CreateAsync(1);

        Assert.Equal(0, await DrainAsync());

        Assert.Equal("abandoned", (await _client.Kiosk.GetAsync(shipment.AggregationKey)).Value!.Status);
        using var ctx = Open();
        Assert.Equal(KioskShipmentStatus.Cancelled, ctx.KioskShipments.Single(s => s.Id == shipment.Id).Status);
    }

    /// <summary>
    /// Gives out the given keys in order. Dequeue throws once they run out, so a test must supply
    /// one key for each reserve attempt.
    /// </summary>
    private sealed class Keys(params string[] keys) : IIdGenerator<string>
    {
        private readonly Queue<string> _keys = new(keys);

        public string NewId() => _keys.Dequeue();
    }

    /// <summary>
    /// Fixed values except the folders, ConfirmBaseUrl, MaxDrainAttempts and AwaitingTtlHours. The
    /// last two have setters so a test can change them after construction, since _options is shared
    /// with every service.
    /// </summary>
    private sealed class KioskOptions : IKioskOptions
    {
        public string InputWatchFolder { get; init; } = string.Empty;
        public string ArchiveRoot { get; init; } = string.Empty;
        public string ScannerOutputFolder { get; init; } = string.Empty;
        public int PhotoCount => 4;
        public int ThumbnailSize => 64;
        public IReadOnlyList<string> InputExtensions => new[] { ".jpg" };
        public string MediaAttachmentCategory => string.Empty;
        public string ConfirmBaseUrl { get; init; } = string.Empty;
        public int PollIntervalSeconds => 30;
        public int MaxCopiesPerPhoto => 99;
        public int MaxDrainAttempts { get; set; } = 5;
        public int MaxReserveAttempts => 3;
        public int ArchiveRetentionDays => 30;
        public int InFlightGraceSeconds => 300;
        public int AwaitingTtlHours { get; set; } = 24;
    }
}
