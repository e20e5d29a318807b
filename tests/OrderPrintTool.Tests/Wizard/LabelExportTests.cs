/*
 * Checks a label export service that turns label rows into xlsx workbooks under the configured
 * output root, with label text built from a template. Each test reads the cells back with the Open
 * XML SDK. The constructor points the root at the test base's Dir and sets a template whose {cr}
 * tokens become line breaks. The tests cover merging rows into one label per order and category,
 * export with no template, one workbook per product category when no destination is given, and a
 * write failure surfacing as a failed result.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Spreadsheet;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Microsoft.Extensions.DependencyInjection;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

public sealed class LabelExportTests : DatabaseTestBase
{
    private readonly OrderPrintToolOption _option = new();
    private readonly LabelExportService _service;

    public LabelExportTests()
    {
        // Relative destinations such as "labels.xlsx" end up under Dir, as the grouped test's
        // OutputPath check shows.
        _option.Settings.Print.OutputRootPath = Dir;
        // In the cell text each {cr} comes out as "\n".
        _option.Settings.Print.LabelTemplate = "{order_no}{cr}{prod_cat}{cr}{prod_var_type_list}";
        _service = new LabelExportService(_option);
    }

    /// <summary>
    /// The two 1001 Mugs rows share order and category with BR8 x1 and BR4 x2, and order 1002 comes
    /// first here, so merging and ordering both show in the output.
    /// </summary>
    private static List<LabelRowDto> Rows() => new()
    {
        new LabelRowDto { OrderNo = "1002", ProdCat = "Cards", ProdVarTypeList = "A5", Quantity = 1 },
        new LabelRowDto { OrderNo = "1001", ProdCat = "Mugs", ProdVarTypeList = "BR8", Quantity = 1 },
        new LabelRowDto { OrderNo = "1001", ProdCat = "Mugs", ProdVarTypeList = "BR4", Quantity = 2 },
    };

    /// <summary>
    /// Joins every Text element in a cell, so split runs read as one string. Single throws if the
    /// workbook has more than one sheet.
    /// </summary>
    private static List<string> ReadLabels(string path)
    {
        using var doc = SpreadsheetDocument.Open(path, false);
        var sheet = doc.WorkbookPart!.WorksheetParts.Single().Worksheet;
        return sheet.Descendants<Cell>()
            .Select(c => string.Concat(c.Descendants<Text>().Select(t => t.Text)))
            .ToList();
    }

    [Fact]
    public async Task GroupedExportWritesOneLabelPerOrderAndCategory()
    {
        var result = await _service.ExportGroupedAsync(Rows(), LabelGroupMode.AllInOne, "labels.xlsx");

        Assert.True(result.IsSuccess);
        var report = Assert.Single(result.Value!.Reports);
        Assert.Empty(report.Errors);
        Assert.Equal(Path.Combine(Dir, "labels.xlsx"), report.OutputPath);
        // The two 1001 rows merge into one label listing "variant : quantity" lines, and the
        // output puts 1001 before 1002 and BR4 before BR8, unlike the input order.
        Assert.Equal(new[] { "1001\nMugs\nBR4 : 2\nBR8 : 1", "1002\nCards\nA5 : 1" }, ReadLabels(report.OutputPath));
    }

    [Fact]
    public async Task LabelWithoutATemplateIsAValidWorkbookThatKeepsColumnNamesAsWritten()
    {
        _option.Settings.Print.LabelTemplate = string.Empty;

        var result = await _service.ExportAsync(Rows(), "labels.xlsx");

        using (var doc = SpreadsheetDocument.Open(result.Value!.OutputPath, false))
        {
            var sheet = doc.WorkbookPart!.WorksheetParts.Single();
            // The sheet part must pass schema validation and contain no Underline elements.
            Assert.Empty(new OpenXmlValidator().Validate(sheet).Select(e => e.Description));
            Assert.Empty(sheet.Worksheet.Descendants<Underline>());
        }
        // With no template, each field is written as its column name, underscores kept, followed
        // by ": " and the value.
        Assert.Contains("\nprod_var_type_list: BR4 : 2\nBR8 : 1\n", ReadLabels(result.Value.OutputPath)[0]);
    }

    [Fact]
    public async Task GroupsWithoutADestinationEachKeepTheirOwnWorkbook()
    {
        using var ctx = Open();
        // The container registers only the resolver, which is backed by the test database, and the
        // service uses the scope factory to reach it.
        using var services = new ServiceCollection()
            .AddScoped(_ => new LabelGroupResolver(new ProductTreeRepository(ctx), new ProductCategoryRepository(ctx)))
            .BuildServiceProvider();
        var service = new LabelExportService(_option, services.GetRequiredService<IServiceScopeFactory>());

        var result = await service.ExportGroupedAsync(Rows(), LabelGroupMode.ByProductCategory, null);

        var paths = result.Value!.Reports.Select(r => r.OutputPath).ToList();
        // Two categories give two distinct workbooks, each holding a single label.
        Assert.Equal(2, paths.Distinct().Count());
        Assert.All(paths, path => Assert.Single(ReadLabels(path)));
    }

    [Fact]
    public async Task WorkbookThatCannotBeWrittenIsAFailedExport()
    {
        // A plain file named "busy" cannot serve as a folder, so writing "busy/labels.xlsx" fails,
        // and the first error message names the workbook.
        File.WriteAllText(Path.Combine(Dir, "busy"), "a file, not a folder");

        var result = await _service.ExportAsync(Rows(), Path.Combine("busy", "labels.xlsx"));

        Assert.False(result.IsSuccess);
        Assert.Contains("labels.xlsx", result.Errors.First().Message);
    }
}
