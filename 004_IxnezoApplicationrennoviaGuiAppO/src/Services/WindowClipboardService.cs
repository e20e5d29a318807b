using Avalonia.Controls.ApplicationLifetimes;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Avalonia implementation of <see cref="IClipboardService"/> through the main window's clipboard.
/// </summary>
public sealed class WindowClipboardService : IClipboardService
{
    public async Task<bool> SetTextAsync(string text)
    {
        var clipboard = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow?.Clipboard;
        if (clipboard == null) return false;

        await clipboard.SetTextAsync(text);
        return true;
    }
}
