/*
 * Stages RAW files with BatchStager into a per-test output folder and checks the copied files and
 * the item states it reports. Each test writes source files under RawRoot, builds a request with
 * Request and calls StageAsync over a context from Open. It then reads the destinations back from
 * disk. One test feeds in a path that RawImageResolver found from a thumbnail URL, plus a path
 * that does not exist. The other stages the same source twice to see how existing destinations are
 * treated.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Business;

public sealed class BatchStagerTests : DatabaseTestBase
{
    /// <summary>
    /// Both roots sit under the base class's Dir, so every test writes into its own folders.
    /// </summary>
    private string RawRoot => Path.Combine(Dir, "raws");
    private string OutRoot => Path.Combine(Dir, "out");

    // The stager as AddOrderPrintServices registers it (scoped: options plus the scope's repositories).
    private BatchStager Stager(RennoViaDbContext ctx) => new(
        new TestPrintOptions { RawSearchRoots = new[] { RawRoot }, OutputRootPath = OutRoot },
        new ProductTreeRepository(ctx),
        new ProductCategoryRepository(ctx));

    /// <summary>
    /// Every tuple becomes a row of the same order and category. LocalItemId is read from
    /// Rows.Count before each add, so two rows get ids 1 and 2. The category-then-format
    /// aggregation is what the tests expect to produce the folder "Canvas 30x40/30x40".
    /// </summary>
    private BatchStageRequestDto Request(params (string Source, int Quantity)[] rows)
    {
        var request = new BatchStageRequestDto
        {
            Aggregations = new[] { new AggregationSegment(AggregationSegment.ProductCategory), new AggregationSegment(AggregationSegment.Format) },
        };
        foreach (var (source, quantity) in rows)
        {
            request.Rows.Add(new BatchStageRequestRowDto
            {
                LocalItemId = request.Rows.Count + 1, OrderNumber = "2026-1001", ProductCategoryName = "Canvas 30x40",
                Variant = "30x40", Quantity = quantity, SourceRawPath = source,
            });
        }
        return request;
    }

    [Fact]
    public async Task CopiesResolvedRawsToBuiltDestinationsAndReportsMissingOnes()
    {
        // The RAW sits two folders deep under the search root, so the resolver has to search below
        // the root to find it.
        Directory.CreateDirectory(Path.Combine(RawRoot, "2026", "12"));
        File.WriteAllBytes(Path.Combine(RawRoot, "2026", "12", "IMG_4711.cr2"), new byte[] { 1, 2, 3, 4 });
        // Step 3 of the wizard resolves the thumbnail URL through the RAW index.
        var match = new RawImageResolver(new TestPrintOptions { RawSearchRoots = new[] { RawRoot } })
            .Resolve("https://shop.example.test/uploads/IMG_4711-300x200.jpg");
        Assert.Equal(PrintRawMatchState.Matched, match.State);
        var missing = Path.Combine(RawRoot, "GONE_0001.cr2");

        using var ctx = Open();
        // Quantity 2 for the matched file and 1 for the missing one gives three items, so the
        // expected result is 2 staged and 1 failed.
        var result = await Stager(ctx).StageAsync(Request((match.ResolvedPath!, 2), (missing, 1)));

        var folder = Path.Combine(OutRoot, "Canvas 30x40", "30x40");
        Assert.Equal((2, 1), (result.Value.StagedCount, result.Value.FailedCount));
        // Copies are numbered from 1 after the source's base name, and the first copy must hold
        // the source's exact bytes.
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "IMG_4711_1.cr2")));
        Assert.True(File.Exists(Path.Combine(folder, "IMG_4711_2.cr2")));
        // Index 2 is the third item, the missing file's single row, because the two copies of the
        // first row come before it.
        Assert.Equal(StagedItemState.Failed, result.Value.Items[2].State);
        Assert.False(File.Exists(Path.Combine(folder, "GONE_0001.cr2")));
    }

    [Fact]
    public async Task RestagingNeverOverwritesADestination()
    {
        Directory.CreateDirectory(RawRoot);
        var source = Path.Combine(RawRoot, "DSC_0815.nef");
        File.WriteAllBytes(source, new byte[] { 7, 7 });
        using var ctx = Open();
        await Stager(ctx).StageAsync(Request((source, 2)));
        // The second copy is overwritten with different bytes, so on restaging one destination
        // matches its source and one does not.
        var second = Path.Combine(OutRoot, "Canvas 30x40", "30x40", "DSC_0815_2.nef");
        File.WriteAllBytes(second, new byte[] { 9 });

        var result = await Stager(ctx).StageAsync(Request((source, 2)));

        // The matching copy is reported AlreadyStaged and the changed one HashMismatch, and the
        // changed file must keep its own bytes.
        Assert.Equal(new[] { StagedItemState.AlreadyStaged, StagedItemState.HashMismatch }, result.Value.Items.Select(i => i.State));
        Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(second));
    }
}
