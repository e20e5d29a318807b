namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Puts text on the system clipboard; false when no clipboard is at hand.
/// </summary>
public interface IClipboardService
{
    Task<bool> SetTextAsync(string text);
}
