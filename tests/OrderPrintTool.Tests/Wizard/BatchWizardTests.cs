using System.Reflection;
using System.Windows.Input;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;
using Microsoft.Extensions.DependencyInjection;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

/// <summary>
/// The batch wizard as the program builds it (services from AddOrderPrintToolServices, the wizard
/// from IBatchWizardFactory) over a temp database, temp RAW and output folders and the shop stand-in.
/// </summary>
public sealed class BatchWizardTests : IClassFixture<ShopStandInFixture>, IDisposable
{
    private readonly ProgramServices _app;
    private readonly string _dir;
    private readonly string _out;
    private readonly ServiceProvider _provider;

    public BatchWizardTests(ShopStandInFixture shop)
    {
        _app = new ProgramServices(shop, (option, dir) =>
        {
            var raws = Directory.CreateDirectory(Path.Combine(dir, "raws", "sub")).Parent!.FullName;
            File.WriteAllText(Path.Combine(raws, "IMG_4711.cr2"), "raw 4711");
            File.WriteAllText(Path.Combine(raws, "sub", "IMG_4712.cr2"), "raw 4712");
            option.Settings.Print.RawSearchRoots = new List<string> { raws };
            option.Settings.Print.OutputRootPath = Path.Combine(dir, "out");
        });
        (_dir, _out, _provider) = (_app.Dir, _app.Option.Settings.Print.OutputRootPath, _app.Provider);
    }

    public void Dispose() => _app.Dispose();

    /// <summary>Runs a command as a click does and waits until an async run has finished.</summary>
    private static async Task Click(ICommand command)
    {
        Assert.True(command.CanExecute(null));
        command.Execute(null);
        var busy = command.GetType().GetField("_isExecuting", BindingFlags.NonPublic | BindingFlags.Instance);
        await TestConfig.Until(() => busy?.GetValue(command) is not true);
    }

    [Fact]
    public async Task WizardTakesPulledOrdersToStagedRawsAndLabels()
    {
        using (var scope = _provider.CreateScope())
        {
            Assert.True((await scope.ServiceProvider.GetRequiredService<IOrderPrintPullService>().PullAsync()).IsSuccess);
        }

        // The Home tile: the shell builds the wizard in its own scope and enters step 1.
        var shell = _provider.GetRequiredService<MainWindowViewModel>();
        await Click(shell.ShowWizardCommand);
        var wizard = shell.CurrentWizard!;

        // Step 1: processing orders; the pair pa_size = 30x40 keeps the two orders with such an item.
        var step1 = Assert.IsType<Step1SelectOrdersViewModel>(wizard.CurrentStep);
        Assert.Equal(3, step1.Orders.Count);
        step1.AddAttributeCommand.Execute(null);
        var pair = step1.Attributes.Single();
        pair.SelectedTaxonomy = step1.AvailableTaxonomies.Single(t => t.Taxonomy == "pa_size");
        pair.SelectedTerm = pair.AvailableTerms.Single(t => t.Slug == "30x40");
        step1.RefreshCommand.Execute(null);
        Assert.Equal(new[] { "2026-1001", "2026-1002" }, step1.Orders.Select(o => o.OrderNumber).Order());
        step1.SelectAllCommand.Execute(null);
        await Click(wizard.NextCommand);

        // Step 2: the items of both orders; only order 1001's stay chosen.
        var step2 = Assert.IsType<Step2SelectItemsViewModel>(wizard.CurrentStep);
        Assert.Equal(4, step2.Items.Count);
        foreach (var item in step2.Items.Where(i => i.OrderNumber == "2026-1002"))
        {
            item.IsSelected = false;
        }
        await Click(wizard.NextCommand);

        // Step 3: SKU stems find their RAWs; a replace that breaks a stem is undone.
        var step3 = Assert.IsType<Step3MapRawsViewModel>(wizard.CurrentStep);
        Assert.All(step3.Rows, r => Assert.Equal(PrintRawMatchState.Matched, r.State));
        var family = step3.Rows.Single(r => r.Stem == "IMG_4712");
        Assert.Equal(20, family.Quantity);
        step3.FindText = "4712";
        step3.ReplaceText = "9999";
        step3.ApplyFindReplaceCommand.Execute(null);
        Assert.Equal(PrintRawMatchState.MissingRaw, family.State);
        step3.UndoCommand.Execute(null);
        Assert.Equal(Path.Combine(_dir, "raws", "sub", "IMG_4712.cr2"), family.ResolvedPath);
        // A stem edited by hand is looked up at once; Regenerate stem brings back the SKU.
        step3.CaptureManualEditSnapshot();
        family.Stem = "IMG_4711";
        Assert.Equal(Path.Combine(_dir, "raws", "IMG_4711.cr2"), family.ResolvedPath);
        step3.RegenerateStemCommand.Execute(new List<object> { family });
        Assert.Equal(("IMG_4712", PrintRawMatchState.Matched), (family.Stem, family.State));
        await Click(wizard.NextCommand);
        Assert.Equal(2, wizard.State.MapRawRows.Count);

        // Step 4: one row per copy; staging copies the RAWs, queues in-print writes, bumps the order.
        var step4 = Assert.IsType<Step4GenerateOutputViewModel>(wizard.CurrentStep);
        Assert.Equal(21, step4.Rows.Count);
        await Click(step4.StageCommand);
        Assert.True(step4.CanGoNext, step4.StatusMessage);
        Assert.NotEmpty(Directory.GetFiles(_out, "*.cr2", SearchOption.AllDirectories));
        using (var scope = _provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<RennoViaDbContext>();
            Assert.Equal(OrderStatus.InPrinting, db.Orders.Single(o => o.OrderNumber == "2026-1001").Status);
            Assert.Equal(OrderStatus.Processing, db.Orders.Single(o => o.OrderNumber == "2026-1002").Status);
            Assert.Equal(2, db.PrintStatusWriteQueueRows.Count(r => r.TargetStatus == PrintStatusEnum.InPrint));
        }
        await Click(step4.ExportLabelsCommand);
        Assert.True(File.Exists(wizard.State.LastLabelExport?.OutputPath), step4.StatusMessage);
        await Click(wizard.NextCommand);

        // Step 5: one workbook for the batch under the output root.
        var step5 = Assert.IsType<Step5GenerateLabelsViewModel>(wizard.CurrentStep);
        await Click(step5.ExportCommand);
        Assert.NotNull(wizard.State.LastLabelExport);
        Assert.True(File.Exists(wizard.State.LastLabelExport!.OutputPath));
        Assert.StartsWith(_out, wizard.State.LastLabelExport.OutputPath);
        step5.SkipLabelsCommand.Execute(null);
        Assert.Null(wizard.State.LastLabelExport);

        await Click(wizard.NextCommand);
        Assert.Equal(MainWindowViewModel.Screen.Home, shell.CurrentScreen);
    }
}
