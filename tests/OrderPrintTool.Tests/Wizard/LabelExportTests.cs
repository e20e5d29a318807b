using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

public sealed class LabelExportTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("opt-xlsx-").FullName;
    private readonly LabelExportService _service;

    public LabelExportTests()
    {
        var option = new OrderPrintToolOption();
        option.Settings.Print.OutputRootPath = _dir;
        option.Settings.Print.LabelTemplate = "{order_no}{cr}{prod_cat}{cr}{prod_var_type_list}";
        _service = new LabelExportService(option);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    private static List<LabelRowDto> Rows() => new()
    {
        new LabelRowDto { OrderNo = "1002", ProdCat = "Cards", ProdVarTypeList = "A5", Quantity = 1 },
        new LabelRowDto { OrderNo = "1001", ProdCat = "Mugs", ProdVarTypeList = "BR8", Quantity = 1 },
        new LabelRowDto { OrderNo = "1001", ProdCat = "Mugs", ProdVarTypeList = "BR4", Quantity = 2 },
    };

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
        Assert.Equal(Path.Combine(_dir, "labels.xlsx"), report.OutputPath);
        Assert.Equal(new[] { "1001\nMugs\nBR4 : 2\nBR8 : 1", "1002\nCards\nA5 : 1" }, ReadLabels(report.OutputPath));
    }

    [Fact]
    public async Task WorkbookThatCannotBeWrittenIsAFailedExport()
    {
        File.WriteAllText(Path.Combine(_dir, "busy"), "a file, not a folder");

        var result = await _service.ExportAsync(Rows(), Path.Combine("busy", "labels.xlsx"));

        Assert.False(result.IsSuccess);
        Assert.Contains("labels.xlsx", result.Errors.First().Message);
    }
}
