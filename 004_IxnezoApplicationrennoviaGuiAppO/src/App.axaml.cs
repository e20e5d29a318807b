/*
 * Starts the desktop app behind a splash screen and tracks progress on it. It loads settings,
 * builds the dependency-injection container and opens one long-lived scope. It then initialises
 * the database, creates the main window and starts three background timers. Any exception during
 * these steps shows an error on the splash and ends the process. After startup, the static helpers
 * at the bottom resolve services from the long-lived scope or open new scopes from the root
 * provider.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using System;
using System.Threading.Tasks;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;

public class App : Avalonia.Application
{
    public static IServiceProvider? Services { get; private set; }
    /// <summary>
    /// Holds null until startup loads the settings file, so reading it before then gives null
    /// despite the non-nullable type.
    /// </summary>
    public static OrderPrintToolOption Option { get; private set; } = null!;
    /// <summary>
    /// Scope that lives for the whole app, and the one the static resolve helpers use. It is
    /// disposed when the desktop lifetime exits.
    /// </summary>
    private static IServiceScope? _appScope;

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var splash = new SplashScreen();
            desktop.MainWindow = splash;
            splash.Show();

            // The call returns at its first await, so this method finishes while the splash stays
            // visible and startup carries on; failures are handled inside it.
            InitializeWithSplashAsync(splash, desktop);
        }

        base.OnFrameworkInitializationCompleted();
    }

    private async Task InitializeWithSplashAsync(
        SplashScreen splash,
        IClassicDesktopStyleApplicationLifetime desktop)
    {
        try
        {
            splash.UpdateStatus(Strings.Splash_LoadingSettings, 25);
            // Awaiting a short delay returns control to the UI thread so the splash can render the
            // new status before the next blocking step.
            await Task.Delay(80);

            SettingsManager.EnsureSettingsFileExists();
            Option = OrderPrintToolOption.LoadFromFile();
            Option.EnsureDirectoriesExist();

            splash.UpdateStatus(Strings.Splash_BuildingServices, 50);
            await Task.Delay(80);

            var services = new ServiceCollection();
            services.AddOrderPrintToolServices(Option);
            services.AddSingleton<MainWindowViewModel>();
            services.AddTransient<PullViewModel>();
            services.AddTransient<InPrintQueueViewModel>();
            services.AddTransient<SyncQueuePanelViewModel>();
            services.AddTransient<SettingsViewModel>();
            services.AddTransient<KioskViewModel>();
            services.AddOrderPrintToolWizard();

            Services = services.BuildServiceProvider();
            _appScope = Services.CreateScope();

            splash.UpdateStatus(Strings.Splash_InitializingDatabase, 75);
            await Task.Delay(80);

            // A false result becomes an exception so it takes the same error-and-exit path as any
            // other failure.
            if (!Services.InitializeDatabase())
                throw new InvalidOperationException("Database initialisation failed.");

            splash.UpdateStatus(Strings.Splash_CreatingMainWindow, 90);
            await Task.Delay(80);

            var vm = GetRequiredService<MainWindowViewModel>();
            var mainWindow = new MainWindow { DataContext = vm };

            var drainTimer = GetRequiredService<PrintStatusDrainTimer>();
            drainTimer.Start();
            vm.RefreshSyncBadge();   // set initial badge count

            var updateTimer = GetRequiredService<UpdateCheckTimer>();
            updateTimer.Start();

            var kioskTimer = GetRequiredService<KioskDrainTimer>();
            kioskTimer.Start();

            // Stops the timers and disposes the app scope, which also disposes disposable services
            // resolved through it.
            desktop.Exit += (_, _) =>
            {
                drainTimer.DisposeAsync().AsTask();
                updateTimer.DisposeAsync().AsTask();
                kioskTimer.DisposeAsync().AsTask();
                _appScope?.Dispose();
            };

            splash.UpdateStatus(Strings.Splash_Ready, 100);
            await Task.Delay(150);

            // The main window becomes the lifetime's main window and is shown before the splash
            // closes, so an open window always remains.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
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
            // Keeps the error on screen for five seconds, then exits with code 1.
            await Task.Delay(5000);
            Environment.Exit(1);
        }
    }

    /// <summary>
    /// Throws until the app scope exists. Scoped services resolved here are shared for the app's
    /// lifetime.
    /// </summary>
    public static T GetRequiredService<T>() where T : notnull
    {
        if (_appScope == null)
            throw new InvalidOperationException("Services not initialised — wait until OnFrameworkInitializationCompleted runs.");
        return _appScope.ServiceProvider.GetRequiredService<T>();
    }

    /// <summary>
    /// Returns null both before startup and when the type is not registered.
    /// </summary>
    public static T? GetService<T>() where T : class
        => _appScope?.ServiceProvider.GetService<T>();

    /// <summary>
    /// Checks the root provider rather than the app scope. The caller owns and must dispose the
    /// returned scope.
    /// </summary>
    public static IServiceScope CreateScope()
    {
        if (Services == null)
            throw new InvalidOperationException("Services not initialised.");
        return Services.CreateScope();
    }
}
