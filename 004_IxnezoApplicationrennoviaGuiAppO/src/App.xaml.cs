using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using System;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;

public class App : Avalonia.Application
{
    private static IServiceScope? _appScope;

    public static IServiceProvider? Services { get; private set; }
       
    public static OrderPrintToolOption Option { get; private set; } = null!;
    
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {       
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {           
            var splash = new Views.SplashScreen();
            // The splash is the main window until startup finishes, so the desktop lifetime has a
            // window to track.
            desktop.MainWindow = splash;
            splash.Show();

            // Fire-and-forget so the framework callback returns and the splash can render; any
            // failure is handled inside the method's own catch, not by the caller.
            _ = InitializeWithSplashAsync(splash, desktop);
        }

        base.OnFrameworkInitializationCompleted();
    }
       
    private async Task InitializeWithSplashAsync(Views.SplashScreen splash, IClassicDesktopStyleApplicationLifetime desktop)
    {
        try
        {           
            splash.UpdateStatus(Strings.Splash_LoadingSettings, 25);
            // The short delays let the splash repaint each status before the next blocking step
            // runs.
            await Task.Delay(80);

            SettingsManager.EnsureSettingsFileExists();
            Option = OrderPrintToolOption.LoadFromFile();
            Option.EnsureDirectoriesExist();

            splash.UpdateStatus(Strings.Splash_BuildingServices, 50);
            await Task.Delay(80);

            var containerBuilder = new ServiceCollection()
                .AddOrderPrintToolServices(Option)
                .AddSingleton<MainWindowViewModel>()
                .AddTransient<PullViewModel>()
                .AddTransient<InPrintQueueViewModel>()
                .AddTransient<SyncQueuePanelViewModel>()
                .AddTransient<SettingsViewModel>()
                .AddOrderPrintToolWizard();

            Services = containerBuilder.BuildServiceProvider();
            // Services resolved through the static helpers come from this single long-lived scope,
            // so scoped services behave as app-wide until exit disposes it.
            _appScope = Services.CreateScope();

            splash.UpdateStatus(Strings.Splash_InitializingDatabase, 75);
            await Task.Delay(80);

            var dbOk = ServiceCollectionExtensions.InitializeDatabase(Services);
            if (!dbOk)
                throw new InvalidOperationException("Database initialisation failed.");

            splash.UpdateStatus(Strings.Splash_CreatingMainWindow, 90);
            await Task.Delay(80);

            var mainVm = GetRequiredService<MainWindowViewModel>();
            var mainWindow = new MainWindow { DataContext = mainVm };

            // The timers and the main view model must come after the database is initialised,
            // because they are resolved and started only once it has succeeded.
            var drainTimer = GetRequiredService<PrintStatusDrainTimer>();
            drainTimer.Start();

            var mainVmAfterStart = mainVm;
            mainVmAfterStart.RefreshSyncBadge();

            var updateTimer = GetRequiredService<UpdateCheckTimer>();
            updateTimer.Start();

            // Timer disposal is started but not awaited, so shutdown does not wait for it to
            // complete.
            desktop.Exit += (_, _) =>
            {
                _ = drainTimer.DisposeAsync().AsTask();
                _ = updateTimer.DisposeAsync().AsTask();
                _appScope?.Dispose();
            };

            splash.UpdateStatus(Strings.Splash_Ready, 100);
            await Task.Delay(150);

            // Swapping the main window before closing the splash keeps the lifetime from seeing
            // zero windows in between.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {           
                desktop.MainWindow = mainWindow;
                mainWindow.Show();
                splash.Close();
            });
        }
        catch (Exception ex)
        {
            splash.ShowError(string.Format(Strings.Splash_StartupFailed_Format, ex.Message));
            Console.Error.WriteLine($"[STARTUP ERROR] {ex}");

            // Keep the error on the splash for five seconds, then exit with code 1.
            await Task.Delay(5000);
            Environment.Exit(1);
        }
    }
        
    /// <summary>
    /// Throws until startup has created the app scope; use GetService when absence should yield
    /// null instead.
    /// </summary>
    public static T GetRequiredService<T>() where T : notnull
    {
        if (_appScope == null)
            throw new InvalidOperationException(
                "Services not initialised — wait until OnFrameworkInitializationCompleted runs.");

        return _appScope.ServiceProvider.GetRequiredService<T>();
    }

    public static T? GetService<T>() where T : class
    {
        if (_appScope == null)
            return null;

        return _appScope.ServiceProvider.GetService<T>();
    }

    /// <summary>
    /// Creates a fresh scope from the root provider; the caller owns it and must dispose it.
    /// </summary>
    public static IServiceScope CreateScope()
    {
        if (Services == null)
            throw new InvalidOperationException("Services not initialised.");
           
        return Services.CreateScope();
    }       
}
