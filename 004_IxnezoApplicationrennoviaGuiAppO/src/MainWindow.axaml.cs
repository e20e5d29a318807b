using Avalonia.Controls;
using Avalonia.Interactivity;
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;
using System.Reflection;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool
{
    public partial class MainWindow : Window
    {
        private MainWindowViewModel? _vm;
        private SyncQueueWindow? _syncWindow;

        public MainWindow()
        {
            InitializeComponent();
            // Versionsnummer aus Assembly lesen und im Titel anzeigen
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Title = version != null
                ? $"OrderPrintTool {version.Major}.{version.Minor}.{version.Build}"
                : "OrderPrintTool 1.0.0";
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            // Detach from the previous view model first, otherwise a replaced one keeps triggering
            // screen refreshes.
            if (_vm != null)
                _vm.PropertyChanged -= OnVmPropertyChanged;

            if (DataContext is MainWindowViewModel vm)
            {
                _vm = vm;
                vm.PropertyChanged += OnVmPropertyChanged;
                RefreshScreen();
            }
        }

        private void OnVmPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainWindowViewModel.CurrentScreen))
                RefreshScreen();
        }

        private void RefreshScreen()
        {
            if (_vm == null) return;
            // Returns early if the XAML host is not named "ScreenHost"; the XAML's own HomeView
            // then stays shown.
            var host = this.FindControl<ContentControl>("ScreenHost");
            if (host == null) return;

            // The kiosk screen stops watching and frees its bitmaps when it is left.
            if ((host.Content as KioskView)?.DataContext is KioskViewModel kiosk)
                kiosk.OnExit();

            // A new view is built on every screen change; any value not listed falls back to the
            // home screen.
            host.Content = _vm.CurrentScreen switch
            {
                MainWindowViewModel.Screen.Pull           => CreatePullView(),
                MainWindowViewModel.Screen.Wizard         => CreateWizardView(),
                MainWindowViewModel.Screen.InPrintQueue   => CreateInPrintQueueView(),
                MainWindowViewModel.Screen.Kiosk          => CreateKioskView(),
                _                                         => new HomeView { DataContext = new HomeViewModel(_vm) }
            };

            // Badge nach Navigation aktualisieren
            _vm.RefreshSyncBadge();
        }

        private BatchWizardView CreateWizardView() =>
            new() { DataContext = _vm?.CurrentWizard };

        private InPrintQueueView CreateInPrintQueueView()
        {
            var vm = App.GetRequiredService<InPrintQueueViewModel>();
            // Not awaited, so the view is shown at once while the queue loads.
            vm.OnEnterAsync();
            return new InPrintQueueView { DataContext = vm };
        }

        private KioskView CreateKioskView()
        {
            var vm = App.GetRequiredService<KioskViewModel>();
            // Not awaited, like the queue: the view shows at once while the gallery fills.
            vm.OnEnterAsync();
            return new KioskView { DataContext = vm };
        }

        // ── Sync-Detailfenster ────────────────────────────────────────

        private void OnSyncBadgeClick(object? sender, RoutedEventArgs e)
        {
            var vm = App.GetRequiredService<SyncQueuePanelViewModel>();
            // Not awaited, so the window opens at once and the panel loads in the background; a
            // failure here is not observed by this handler.
            vm.OnOpenedAsync();

            // Only one sync window exists at a time; the Closed handler clears the field so the
            // next click builds a new window.
            if (_syncWindow == null)
            {
                _syncWindow = new SyncQueueWindow { DataContext = vm };
                _syncWindow.Closed += (_, _) => _syncWindow = null;
                _syncWindow.Show(this);
            }
            else
            {
                // A fresh view model is resolved on every click and replaces the previous one on
                // the open window.
                _syncWindow.DataContext = vm;
                if (_syncWindow.WindowState == WindowState.Minimized)
                    _syncWindow.WindowState = WindowState.Normal;
                _syncWindow.Activate();
            }
        }

        // ── Update-Dialog ─────────────────────────────────────────────

        private async void OnUpdateClick(object? sender, RoutedEventArgs e)
            => await UpdateDialog.ShowDialog(this);

        private async void OnSettingsClick(object? sender, RoutedEventArgs e)
            => await SettingsDialog.ShowDialog(this);

        // ── Views ─────────────────────────────────────────────────────

        private PullView CreatePullView()
        {
            var vm = App.GetRequiredService<PullViewModel>();
            return new PullView { DataContext = vm };
        }
    }
}
