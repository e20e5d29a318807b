namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// An entry representing one supported UI culture. Empty
/// <see cref="Tag"/> means "follow OS" — the Settings window renders
/// the display labels and binds selection via <c>SelectedCultureItem</c>.
/// </summary>
public class UiCultureOption
{
    public UiCultureOption(string tag, string display)
    {
        Tag = tag;
        Display = display;
    }

    public string Tag { get; }
    public string Display { get; }
}
