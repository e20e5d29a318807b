using System;
using Avalonia.Controls;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class SyncQueueWindow : Window
{
    private bool _restored;

    public SyncQueueWindow()
    {
        InitializeComponent();
        Opened += OnOpened;
        Closing += OnClosing;
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        // Opened can fire more than once, so the saved layout is applied only on the first open.
        // Later opens keep the current size and position.
        if (_restored)
            return;
        _restored = true;

        var options = App.GetService<OrderPrintToolOption>();
        if (options == null)
            return;

        var layout = options.WizardLayout;
        // Saved sizes of 200 or less, including a stored 0, are ignored and the XAML default of
        // 640x520 stays.
        if (layout.SyncQueueWindowWidth > 200)
            Width = layout.SyncQueueWindowWidth;
        if (layout.SyncQueueWindowHeight > 200)
            Height = layout.SyncQueueWindowHeight;
        // A saved X or Y of 0 or less is never restored, even on a valid screen.
        if (layout.SyncQueueWindowLeft > 0 && layout.SyncQueueWindowTop > 0
                                           && IsOnAnyScreen(layout.SyncQueueWindowLeft, layout.SyncQueueWindowTop))
            Position = new Avalonia.PixelPoint(layout.SyncQueueWindowLeft, layout.SyncQueueWindowTop);
    }

    private void OnClosing(object? sender, WindowClosingEventArgs e)
    {
        var options = App.GetService<OrderPrintToolOption>();
        if (options == null)
            return;

        var layout = options.WizardLayout;
        layout.SyncQueueWindowLeft = Position.X;
        layout.SyncQueueWindowTop = Position.Y;
        // Width and Height are doubles and are rounded for the int settings, e.g. 640.6 is stored
        // as 641.
        layout.SyncQueueWindowWidth = (int)Math.Round(Width);
        layout.SyncQueueWindowHeight = (int)Math.Round(Height);
        // Das Fenster ist (noch) nur Toggle und kennt kein ViewModel, daher aktuell kein Dirty-Flag
        // und die geänderten Layout-Werte würden nur beim nächsten eh beim Schließen der Wizard-Seite gesichert.
        // Daher explizit sichern, damit kein alter Zustand (z.B. eine 0-Breite) persistiert.
        options.SaveToFile();
    }

    /// <summary>
    /// Treats a point on an edge of a screen's bounds as on that screen. If no screen list is
    /// available, returns true so the saved position is still used.
    /// </summary>
    private bool IsOnAnyScreen(int left, int top)
    {
        var screens = Screens?.All;
        if (screens == null || screens.Count == 0)
            return true;
        foreach (var screen in screens)
        {
            var b = screen.Bounds;
            if (left >= b.X && left <= b.X + b.Width && top >= b.Y && top <= b.Y + b.Height)
                return true;
        }

        return false;
    }
}
