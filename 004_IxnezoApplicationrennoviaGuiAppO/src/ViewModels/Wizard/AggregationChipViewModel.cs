using Strings = Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources.Strings;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// Multi-Select-Chip im Schritt Schachtel-Aggregation. <see cref="Key"/>
/// ist ein Sentinel-Wert aus <see cref="AggregationKeys"/> (gewählte
/// Sequenz == Reihenfolge in der UI oben nach unten).
/// </summary>
public class AggregationChipViewModel : BaseViewModel
{
    private bool _isEnabled;

    /// <summary>
    /// The key is fixed for the chip's life; only IsEnabled changes with user selection.
    /// </summary>
    public AggregationChipViewModel(string key, bool isEnabled)
    {
        Key = key;
        _isEnabled = isEnabled;
    }

    /// <summary>Sentinel-Key (<see cref="AggregationKeys"/>).</summary>
    public string Key { get; }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetProperty(ref _isEnabled, value);
    }

    /// <summary>UI-Anzeige passend zum <see cref="Key"/>.</summary>
    public string Label => Key switch
    {
        "ProductCategoryParent" => Strings.Wizard_Step4_Aggregation_ProductCategoryParent,
        "ProductCategory" => Strings.Wizard_Step4_Aggregation_ProductCategory,
        "Order" => Strings.Wizard_Step4_Aggregation_Order,
        "Format" => Strings.Wizard_Step4_Aggregation_Format,
        _ => Key
    };
}
