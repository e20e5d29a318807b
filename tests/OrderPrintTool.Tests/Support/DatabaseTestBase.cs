/*
 * Gives each test instance its own temp folder holding a SQLite database created and migrated
 * through DatabaseHelper, so no two tests share data. Open returns a new context on the same file
 * each time. The shared mapper and the client helper are built as the program's setup builds them,
 * and Dispose clears the SQLite connection pools before deleting the folder.
 */
using AutoMapper;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Helpers;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Mapping;
using Ixnezo.Application.rennovia.Common.Integration;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;
using Microsoft.Data.Sqlite;
using Xunit;

namespace OrderPrintTool.Tests.Support;

/// <summary>
/// A temp folder with a SQLite database made the way the program makes it (a context over
/// "Data Source=" + path and a DatabaseHelper over it), plus the pieces the program's
/// ServiceCollectionExtensions hands to the business services.
/// </summary>
public abstract class DatabaseTestBase : IDisposable
{
    /// <summary>
    /// One randomly named folder starting with opt-biz- per instance; xUnit creates a new instance
    /// for each test.
    /// </summary>
    protected readonly string Dir = Directory.CreateTempSubdirectory("opt-biz-").FullName;

    protected DatabaseTestBase()
    {
        using var ctx = Open();
        // Fails the test during construction if creating or migrating the database returns false.
        Assert.True(new DatabaseHelper(ctx).EnsureDatabaseCreatedAndMigrated());
    }

    /// <summary>A new context, as a new DI scope gets.</summary>
    protected RennoViaDbContext Open() => new("Data Source=" + Path.Combine(Dir, "orderprinttool.db"));

    /// <summary>
    /// A single mapper shared by all tests, built from the entity profile and the shop-sync
    /// profile.
    /// </summary>
    protected static IMapper Mapper { get; } = new MapperConfiguration(cfg =>
    {
        cfg.AddProfile<EntityMappingProfile>();
        cfg.AddProfile<ShopSyncMappingProfile>();
    }).CreateMapper();

    protected static ShopSyncClient ShopClient(string baseUrl, string apiKey) =>
        new(new ShopApiOptions { BaseUrl = new Uri(baseUrl), ApiKey = apiKey }, retryPolicy: new DefaultRetryPolicy());

    public virtual void Dispose()
    {
        // Pooled connections can keep the database file open, and the folder delete could then
        // fail. Clearing the pools first releases the file.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }

    /// <summary>
    /// Returns empty paths and fixed sizes with debug mode on.
    /// </summary>
    protected sealed class TestOption : IOption
    {
        public string MediaRepositoryPath => string.Empty;
        public string DatabaseFilePath => string.Empty;
        public int MediaThumbnailWidth => 200;
        public int MediaThumbnailHeight => 200;
        public bool DebugMode => true;
        public int ViewPageSize => 50;
        public string WatermarkFilePath => string.Empty;
    }

    protected sealed class TestPrintOptions : IPrintToolOptions
    {
        public IReadOnlyList<string> RawSearchRoots { get; init; } = Array.Empty<string>();
        public IReadOnlyList<string> RawExtensions { get; init; } = new[] { ".cr2", ".nef" };
        public string? OutputRootPath { get; init; }
        public IReadOnlyList<string> DigitalPhotoCategoryNames { get; init; } = new[] { "Digitální foto" };
        public IReadOnlyList<string> DigitalDataFormatNames { get; init; } = new[] { "Digitální data" };
    }
}
