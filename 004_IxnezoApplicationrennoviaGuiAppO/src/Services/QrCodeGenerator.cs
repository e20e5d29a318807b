using System.IO;
using Avalonia.Media.Imaging;
using QRCoder;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Renders a URL as a QR code bitmap (QRCoder, PNG).
/// </summary>
public static class QrCodeGenerator
{
    public static Bitmap Create(string url, int pixelsPerModule)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.M);
        var png = new PngByteQRCode(data).GetGraphic(pixelsPerModule);
        using var stream = new MemoryStream(png);
        return new Bitmap(stream);
    }
}
