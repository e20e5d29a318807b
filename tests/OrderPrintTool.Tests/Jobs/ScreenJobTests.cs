using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using Microsoft.Extensions.DependencyInjection;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Jobs;

/// <summary>
/// The pull screen, the in-print queue, the sync-queue window and the drain timer as App builds them
/// (services from AddOrderPrintToolServices, view models resolved from one long-lived scope) over a temp
/// database and the shop stand-in.
/// </summary>
public sealed class ScreenJobTests : IClassFixture<ShopStandInFixture>, IDisposable
{
    private readonly ShopStandInFixture _shop;
    private readonly List<ProgramServices> _apps = new();

    public ScreenJobTests(ShopStandInFixture shop) => _shop = shop;

    public void Dispose() => _apps.ForEach(a => a.Dispose());

    /// <summary>The program's services over a fresh database; returns App's long-lived scope.</summary>
    private IServiceProvider App(Action<OrderPrintToolOption, string>? configure = null)
    {
        var app = new ProgramServices(_shop, configure);
        _apps.Add(app);
        return app.Provider.CreateScope().ServiceProvider;
    }

    private static async Task Pull(IServiceProvider app)
    {
        var pull = app.GetRequiredService<PullViewModel>();
        pull.PullNowCommand.Execute(null);
        await TestConfig.Until(() => !pull.IsRunning);
        Assert.False(pull.HasLastError, pull.LastError);
    }

    private static long LocalItemId(IServiceProvider app, long itemWpId)
    {
        using var scope = app.CreateScope();
        return scope.ServiceProvider.GetRequiredService<RennoViaDbContext>().OrderItems.Single(i => i.ExtRef == "order_item|" + itemWpId).Id;
    }

    private static async Task<string> ShopPrintStatus(IServiceProvider app, long orderWpId, long itemWpId) =>
        (await app.GetRequiredService<IShopSyncClient>().OrderItems.GetAsync(orderWpId, null)).Values.Single(i => i.WpId == itemWpId).PrintStatus;

    // On the UI thread, as the screen runs it: the pull's end (IsRunning, then the dates) is one step there.
    [AvaloniaFact]
    public async Task PullScreenFillsDatabaseAndShowsReportAndDates()
    {
        var app = App();
        var vm = app.GetRequiredService<PullViewModel>();
        Assert.Equal(Strings.Pull_NeverSynced, vm.LastOrdersSynced);

        vm.PullNowCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsRunning);

        Assert.False(vm.HasLastError, vm.LastError);
        Assert.Equal(string.Format(Strings.Pull_Report_Format, 6, 4, 3, 5), vm.LastReport);
        Assert.NotEqual(Strings.Pull_NeverSynced, vm.LastOrdersSynced);
        Assert.NotEqual(Strings.Pull_NeverSynced, vm.LastRunFinished);
        using (var scope = app.CreateScope())
        {
            var ctx = scope.ServiceProvider.GetRequiredService<RennoViaDbContext>();
            Assert.Equal(3, ctx.Orders.Count());
            // Subcategory 11 hangs under category 10's tree node; item 5101 of order 1001 is linked to both.
            var canvas = ctx.ProductCategories.Single(c => c.ExtRef == "product_category|10");
            var canvas3040 = ctx.ProductCategories.Single(c => c.ExtRef == "product_category|11");
            var parentNode = ctx.ProductTrees.Single(t => t.ProductCategoryId == canvas.Id);
            Assert.Equal(parentNode.Id, ctx.ProductTrees.Single(t => t.ProductCategoryId == canvas3040.Id).ParentProductTreeId);
            var order = ctx.Orders.Single(o => o.ExtRef == "order|1001");
            Assert.Equal("2026-1001", order.OrderNumber);
            var item = ctx.OrderItems.Single(i => i.ExtRef == "order_item|5101");
            Assert.Equal((order.Id, canvas3040.Id), (item.OrderId, item.ProductCategoryId));
            Assert.Equal(2, ctx.OrderItems.Count(i => i.OrderId == order.Id));
        }

        vm.ForceFullPull = true;
        vm.PullNowCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsRunning);
        Assert.Equal(string.Format(Strings.Pull_Report_Format, 6, 0, 3, 5), vm.LastReport);
    }

    [Fact]
    public async Task PullWithWrongKeyShowsErrorLine()
    {
        var app = App((o, _) => o.Settings.ShopSync.ApiKey = "wrong-key");
        var vm = app.GetRequiredService<PullViewModel>();

        vm.PullNowCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsRunning);

        Assert.True(vm.HasLastError);
        Assert.StartsWith(string.Format(Strings.Pull_Error_Format, string.Empty), vm.LastError);
        Assert.Equal(Strings.Pull_NeverSynced, vm.LastOrdersSynced);
        Assert.True(app.GetRequiredService<IOrderPrintPullService>().GetStatus() is { IsRunning: false, LastRunSucceeded: false, LastError: not null });
    }

    [Fact]
    public async Task InPrintQueueMarksItemsAndSyncsThemToShop()
    {
        var app = App();
        await Pull(app);
        // As staging queues them, and as the drain timer has already sent them to the shop.
        var sync = app.GetRequiredService<IPrintStatusSyncService>();
        sync.Enqueue(LocalItemId(app, 5101), 1001, 5101, PrintStatusEnum.InPrint, "Stage");
        sync.Enqueue(LocalItemId(app, 5102), 1001, 5102, PrintStatusEnum.InPrint, "Stage");
        Assert.Equal(2, (await sync.DrainAsync()).Value.Drained);

        var vm = app.GetRequiredService<InPrintQueueViewModel>();
        await vm.OnEnterAsync();
        Assert.Equal(2, vm.Rows.Count);

        vm.Rows.Single(r => r.ItemWpId == 5101).IsSelected = true;
        vm.MarkDoneCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsBusy);
        Assert.Equal(5102, Assert.Single(vm.Rows).ItemWpId);
        Assert.Equal("done-print", await ShopPrintStatus(app, 1001, 5101));

        // A write queued elsewhere (the shop was down) goes out with Sync to shop.
        sync.Enqueue(LocalItemId(app, 5102), 1001, 5102, PrintStatusEnum.SkipPrint, "MarkSkip");
        vm.SyncCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsBusy);
        Assert.Equal(string.Format(Strings.InPrintQueue_SyncDone_Format, 1, 0, 0), vm.StatusMessage);
        Assert.Empty(vm.Rows);
        Assert.Equal("skip-print", await ShopPrintStatus(app, 1001, 5102));
    }

    [Fact]
    public async Task InPrintQueueEnteredAgainDuringALoadListsEachItemOnce()
    {
        var app = App();
        await Pull(app);
        var sync = app.GetRequiredService<IPrintStatusSyncService>();
        sync.Enqueue(LocalItemId(app, 5101), 1001, 5101, PrintStatusEnum.InPrint, "Stage");
        sync.Enqueue(LocalItemId(app, 5102), 1001, 5102, PrintStatusEnum.InPrint, "Stage");
        var scopes = new FirstScopeWaits(app.GetRequiredService<IServiceScopeFactory>());
        var vm = new InPrintQueueViewModel(scopes, app.GetRequiredService<MainWindowViewModel>(), sync);

        var first = vm.OnEnterAsync();
        await scopes.Reached.Task;
        await vm.OnEnterAsync();
        scopes.Gate.SetResult();
        await first;

        Assert.Equal(2, vm.Rows.Count);
    }

    /// <summary>Holds the first load at its scope until the test opens the gate.</summary>
    private sealed class FirstScopeWaits(IServiceScopeFactory inner) : IServiceScopeFactory
    {
        public readonly TaskCompletionSource Reached = new(), Gate = new();

        public IServiceScope CreateScope()
        {
            if (Reached.TrySetResult()) Gate.Task.Wait();
            return inner.CreateScope();
        }
    }

    [Fact]
    public async Task RowLeftInFlightByAStoppedRunIsSentByTheNextDrain()
    {
        var app = App();
        await Pull(app);
        var id = app.GetRequiredService<IPrintStatusSyncService>()
            .Enqueue(LocalItemId(app, 5102), 1001, 5102, PrintStatusEnum.DonePrint, "MarkDone").Value.Value;
        using (var scope = app.CreateScope())
        {
            // As a drain leaves the row when the program stops during its PUT.
            var db = scope.ServiceProvider.GetRequiredService<RennoViaDbContext>();
            var row = db.PrintStatusWriteQueueRows.Single(r => r.Id == id);
            (row.State, row.Changed) = (PrintStatusWriteQueueState.InFlight, DateTime.UtcNow.AddHours(-1));
            db.SaveChanges();
        }

        // The next run's drain timer, in a scope of its own.
        using var next = app.CreateScope();
        Assert.Equal(1, (await next.ServiceProvider.GetRequiredService<IPrintStatusSyncService>().DrainAsync()).Value.Drained);
        Assert.Equal("done-print", await ShopPrintStatus(app, 1001, 5102));
    }

    [AvaloniaFact]
    public async Task SyncQueueWindowListsFiltersDrainsAndRetries()
    {
        var app = App();
        await Pull(app);
        var sync = app.GetRequiredService<IPrintStatusSyncService>();
        sync.Enqueue(LocalItemId(app, 5201), 1002, 5201, PrintStatusEnum.DonePrint, "MarkDone");
        // The shop has no item 9999 in order 1002, so it refuses this write.
        sync.Enqueue(LocalItemId(app, 5202), 1002, 9999, PrintStatusEnum.SkipPrint, "MarkSkip");
        var shell = app.GetRequiredService<MainWindowViewModel>();

        // As the badge opens it: the load starts, then the window is built over the view model.
        var vm = app.GetRequiredService<SyncQueuePanelViewModel>();
        var offUiThread = 0;
        vm.Rows.CollectionChanged += (_, _) => offUiThread += Dispatcher.UIThread.CheckAccess() ? 0 : 1;
        vm.FilteredRows.CollectionChanged += (_, _) => offUiThread += Dispatcher.UIThread.CheckAccess() ? 0 : 1;
        var opened = vm.OnOpenedAsync();
        var window = new SyncQueueWindow { DataContext = vm };
        window.Show();
        await opened;
        vm.RefreshCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsBusy);
        await HeadlessApp.Settle();
        Assert.Equal((2, 0, 0), (vm.PendingCount, vm.FailedCount, offUiThread));
        Assert.Equal(2, window.GetVisualDescendants().OfType<ItemsControl>().Single().GetRealizedContainers().Count());
        vm.Filter = "*MarkSkip*";
        Assert.Equal("MarkSkip", Assert.Single(vm.FilteredRows).Source);

        vm.DrainCommand.Execute(null);
        await TestConfig.Until(() => !vm.IsBusy);
        Assert.Equal(string.Format(Strings.SyncPanel_Drain_Done_Format, 1, 0, 1), vm.StatusMessage);
        Assert.Equal((0, 1), (vm.PendingCount, vm.FailedCount));
        Assert.Equal(1, shell.SyncBadgeCount);
        Assert.Equal("done-print", await ShopPrintStatus(app, 1002, 5201));

        // A reopen rebuilds the rows while busy; the Retry buttons are told when loading starts and when it has ended.
        var retryStates = new List<bool>();
        vm.RetryCommand.CanExecuteChanged += (_, _) => retryStates.Add(vm.RetryCommand.CanExecute(null));
        await vm.OnOpenedAsync();
        await HeadlessApp.Settle();
        Assert.Equal(new[] { false, true }, retryStates);
        var retry = window.GetVisualDescendants().OfType<Button>().Single(b => b.IsVisible && b.Content as string == Strings.SyncPanel_Retry);
        Assert.True(retry.IsEffectivelyEnabled);

        // Retry resets the attempts and sends the refused write once more; the shop refuses it again.
        retry.Command!.Execute(retry.CommandParameter);
        await TestConfig.Until(() => !vm.IsBusy);
        Assert.Equal(2, _shop.Log.Split('\n').Count(l => l.Contains("PUT ") && l.Contains("/orders/1002/items/9999 ")));
        Assert.Equal((1, 1), (vm.FailedCount, Assert.Single(vm.FilteredRows).Attempts));
        Assert.Equal(1, shell.SyncBadgeCount);

        // A row that is no longer in the queue cannot be retried.
        vm.RetryCommand.Execute(new SyncQueueRowViewModel { QueueRowId = 999_999 });
        await TestConfig.Until(() => !vm.IsBusy);
        Assert.Equal("Queue row 999999 not found", vm.StatusMessage);
        window.Close();
    }

    [Fact]
    public async Task DrainTimerSendsQueuedStatusOnItsInterval()
    {
        var app = App((o, _) => o.Settings.Print.StatusSyncIntervalMinutes = 1);
        await Pull(app);
        var id = app.GetRequiredService<IPrintStatusSyncService>()
            .Enqueue(LocalItemId(app, 5301), 1003, 5301, PrintStatusEnum.InPrint, "Stage").Value.Value;

        // As App starts it (a singleton built over the root provider and the option).
        var timer = new PrintStatusDrainTimer(_apps.Single().Provider, _apps.Single().Option);
        timer.Start();
        try
        {
            await TestConfig.Until(() => QueueState(app, id) == PrintStatusWriteQueueState.Succeeded);
            Assert.Equal("in-print", await ShopPrintStatus(app, 1003, 5301));
        }
        finally
        {
            // Not awaited: when the headless App of the Gui tests runs in this process, the sweep's badge
            // refresh waits for a UI thread that only runs during those tests.
            _ = timer.DisposeAsync();
        }
    }

    private static PrintStatusWriteQueueState QueueState(IServiceProvider app, long id)
    {
        using var scope = app.CreateScope();
        return scope.ServiceProvider.GetRequiredService<RennoViaDbContext>().PrintStatusWriteQueueRows.Single(r => r.Id == id).State;
    }
}
