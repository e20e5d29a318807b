using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.VisualTree;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;

/// <summary>
/// Krok 1 – datumový rozsah + taxonomie (kategorie, varianty).
///
/// <para>
/// Layout: outer Grid, jehož filtrový řádek (<c>2*</c>) a řádek objednávek (<c>3*</c>)
/// odděluje <see cref="GridSplitter"/>. Watcher je na <c>AttachedToVisualTree</c> + <c>PropertyChanged</c>
/// RowDefinition (Avalonia 11 nemá <c>ActualHeight</c> notifikaci). Po drag/přesunu
/// splitteru se do <see cref="OrderPrintToolOption.SaveToFile"/> uloží nový poměr,
/// při příštím mountu se zpětně aplikuje.
/// </para>
/// </summary>
public partial class Step1SelectOrdersView : UserControl
{
    private const double MinRatio = 0.15;
    private const double MaxRatio = 0.85;

    private Grid? _outerGrid;
    private RowDefinition? _filterRow;
    private RowDefinition? _ordersRow;

    public Step1SelectOrdersView()
    {
        InitializeComponent();
        AttachedToVisualTree += OnAttached;
        DetachedFromVisualTree += OnDetached;
    }

    private void OnAttached(object? sender, VisualTreeAttachmentEventArgs e)
    {
        _outerGrid = this.FindControl<Grid>("OuterGrid");
        if (_outerGrid is not null && _outerGrid.RowDefinitions.Count >= 4)
        {
            // Rows 1 and 3 are the filter and order rows; rows 0, 2 and 4 are auto-sized title,
            // splitter and footer.
            _filterRow = _outerGrid.RowDefinitions[1];
            _ordersRow = _outerGrid.RowDefinitions[3];
        }

        // Falls back to 0.4 when no option service is available or nothing was stored.
        var stored = GetOption()?.WizardLayout.Step1FilterRowRatio ?? 0.4;
        var ratio = ClampRatio(stored);
        ApplyRatio(ratio);

        if (_filterRow is not null)
        {
            _filterRow.PropertyChanged += OnRowSizeChanged;
        }

        if (_ordersRow is not null)
        {
            _ordersRow.PropertyChanged += OnRowSizeChanged;
        }
    }

    private void OnDetached(object? sender, VisualTreeAttachmentEventArgs e)
    {
        if (_filterRow is not null)
        {
            _filterRow.PropertyChanged -= OnRowSizeChanged;
        }

        if (_ordersRow is not null)
        {
            _ordersRow.PropertyChanged -= OnRowSizeChanged;
        }

        // Saves once more on detach so a drag that ended without a Height change is not lost.
        PersistCurrentRatio();
    }

    private void OnRowSizeChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Reagujeme jen na Height property, jinak by se přepisoval poměr
        // takřka po každém layout pass + ukládalo se by do konfigurace milionkrát.
        if (e.Property != RowDefinition.HeightProperty)
        {
            return;
        }

        PersistCurrentRatio();
    }

    private void PersistCurrentRatio()
    {
        if (_filterRow is null || _ordersRow is null)
        {
            return;
        }

        var top = _filterRow.ActualHeight;
        var bottom = _ordersRow.ActualHeight;
        // A zero height means the rows have not been measured yet; saving then would store a
        // meaningless ratio.
        if (top <= 0 || bottom <= 0)
        {
            return;
        }

        // Fraction of the two rows' combined height taken by the filter row, e.g. 300 and 450 px
        // give 0.4.
        var ratio = ClampRatio(top / (top + bottom));
        var option = GetOption();
        if (option is null)
        {
            return;
        }

        // Differences under half a percent are ignored so small layout jitter does not rewrite the
        // configuration file.
        if (Math.Abs(option.WizardLayout.Step1FilterRowRatio - ratio) < 0.005)
        {
            return;
        }

        option.WizardLayout.Step1FilterRowRatio = ratio;
        option.SaveToFile();
    }

    private void ApplyRatio(double ratio)
    {
        if (_filterRow is null || _ordersRow is null)
        {
            return;
        }

        var top = ratio * 10.0;
        var bottom = (1.0 - ratio) * 10.0;
        _filterRow.Height = new GridLength(top, GridUnitType.Star);
        _ordersRow.Height = new GridLength(bottom, GridUnitType.Star);
    }

    private static double ClampRatio(double v)
    {
        // NaN or infinity from a corrupt setting resets to the default split.
        if (double.IsNaN(v) || double.IsInfinity(v))
        {
            return 0.4;
        }

        // Keeps both panels at least 15% of the shared height, so a bad stored value cannot
        // collapse either one.
        return v < MinRatio ? MinRatio : (v > MaxRatio ? MaxRatio : v);
    }

    private static OrderPrintToolOption? GetOption() =>
        App.GetService<OrderPrintToolOption>();
}
