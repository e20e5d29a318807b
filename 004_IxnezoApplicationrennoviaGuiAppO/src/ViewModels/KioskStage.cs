namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// The three stages of the kiosk screen: pick photos, create the shipment, show its QR code.
/// </summary>
public enum KioskStage
{
    Gallery,
    Processing,
    Result
}
