using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace OrderPrintTool.Tests.Support;

/// <summary>
/// The program's services as App registers them, over a database in a temp folder and the shop stand-in.
/// Dispose removes the folder.
/// </summary>
public sealed class ProgramServices : IDisposable
{
    public string Dir { get; } = Directory.CreateTempSubdirectory("opt-app-").FullName;
    public OrderPrintToolOption Option { get; }
    public ServiceProvider Provider { get; }

    /// <param name="configure">Edits the settings before the services are built; gets the temp folder.</param>
    public ProgramServices(ShopStandInFixture shop, Action<OrderPrintToolOption, string>? configure = null)
    {
        Option = new OrderPrintToolOption { DatabaseFilePath = Path.Combine(Dir, "orderprinttool.db") };
        Option.Settings.ShopSync.BaseUrl = shop.BaseUrl;
        Option.Settings.ShopSync.ApiKey = shop.ApiKey;
        configure?.Invoke(Option, Dir);
        var services = new ServiceCollection();
        services.AddOrderPrintToolServices(Option);
        services.AddSingleton<MainWindowViewModel>();
        services.AddTransient<PullViewModel>();
        services.AddTransient<InPrintQueueViewModel>();
        services.AddTransient<SyncQueuePanelViewModel>();
        services.AddOrderPrintToolWizard();
        Provider = services.BuildServiceProvider();
        Assert.True(Provider.InitializeDatabase());
    }

    public void Dispose()
    {
        Provider.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }
}
