using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Shell of the main window: which screen is shown, the running wizard, the sync badge and the
/// update flag. MainWindow builds the view for <see cref="CurrentScreen"/>.
/// </summary>
public class MainWindowViewModel : BaseViewModel
{
    public enum Screen { Home, Pull, Wizard, InPrintQueue, Kiosk }

    private readonly IServiceScopeFactory _scopeFactory;
    /// <summary>
    /// Scope of the running wizard; its scoped services live until the wizard is left.
    /// </summary>
    private IServiceScope? _wizardScope;

    private Screen _currentScreen;
    private BatchWizardViewModel? _currentWizard;
    private int _syncBadgeCount;
    private bool _isUpdateAvailable;

    public MainWindowViewModel(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));

        ShowHomeCommand = new AsyncRelayCommand(ShowHomeAsync);
        ShowPullCommand = new RelayCommand(() => Navigate(Screen.Pull));
        ShowWizardCommand = new AsyncRelayCommand(ShowWizardAsync);
        ShowQueueCommand = new RelayCommand(() => Navigate(Screen.InPrintQueue));
        ShowKioskCommand = new RelayCommand(() => Navigate(Screen.Kiosk));
    }

    public Screen CurrentScreen
    {
        get => _currentScreen;
        private set => SetProperty(ref _currentScreen, value);
    }

    public BatchWizardViewModel? CurrentWizard
    {
        get => _currentWizard;
        private set => SetProperty(ref _currentWizard, value);
    }

    /// <summary>Pending plus failed print-status rows waiting for the shop.</summary>
    public int SyncBadgeCount
    {
        get => _syncBadgeCount;
        private set => SetProperty(ref _syncBadgeCount, value);
    }

    public bool IsUpdateAvailable
    {
        get => _isUpdateAvailable;
        set => SetProperty(ref _isUpdateAvailable, value);
    }

    public ICommand ShowHomeCommand { get; }
    public ICommand ShowPullCommand { get; }
    public ICommand ShowWizardCommand { get; }
    public ICommand ShowQueueCommand { get; }
    public ICommand ShowKioskCommand { get; }

    public Task ShowHomeAsync()
    {
        Navigate(Screen.Home);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a new wizard in its own scope, shows it and enters its first step.
    /// </summary>
    private async Task ShowWizardAsync()
    {
        _wizardScope?.Dispose();
        _wizardScope = _scopeFactory.CreateScope();
        var wizard = _wizardScope.ServiceProvider.GetRequiredService<IBatchWizardFactory>().Create();

        CurrentWizard = wizard;
        CurrentScreen = Screen.Wizard;
        await wizard.StartAsync();
    }

    private void Navigate(Screen screen)
    {
        if (screen != Screen.Wizard && CurrentWizard != null)
        {
            CurrentWizard = null;
            _wizardScope?.Dispose();
            _wizardScope = null;
        }

        CurrentScreen = screen;
    }

    public void RefreshSyncBadge()
    {
        using var scope = _scopeFactory.CreateScope();
        var counts = scope.ServiceProvider.GetRequiredService<IPrintStatusWriteQueueRepository>().CountByState();
        counts.TryGetValue(PrintStatusWriteQueueState.Pending, out var pending);
        counts.TryGetValue(PrintStatusWriteQueueState.Failed, out var failed);
        SyncBadgeCount = pending + failed;
    }
}
