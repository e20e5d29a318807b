/*
 * Shows the find/replace preview window headless with a preview built from two file stems, only
 * one of which contains "IMG". Then it checks that the summary text and grid are rendered, and
 * that clicking Apply runs the callback and hides the window.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using Xunit;

namespace OrderPrintTool.Tests.Wizard;

/// <summary>The find/replace preview window binds by name at run time, so it is shown headless.</summary>
public class PreviewWindowTests
{
    [AvaloniaFact]
    public void PreviewWindowShowsTheChangesAndApplyRunsTheCallback()
    {
        var rows = new List<MapRawRowViewModel> { new() { Stem = "IMG_0001" }, new() { Stem = "DSC_0002" } };
        var engine = new FindReplaceEngine();
        var preview = Step3FindReplacePreviewViewModel.Build(
            rows, engine, engine.Compile("IMG", false), "P", FindReplaceMatchCount.All, FindReplaceDirection.LeftToRight, true, false);
        var applied = false;
        var window = new Step3FindReplacePreviewWindow { DataContext = preview, ApplyCallback = () => applied = true };

        // The visual tree searched below is only built once the window is shown.
        window.Show();

        Assert.Contains(preview.HeaderSummary, window.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
        Assert.True(window.GetVisualDescendants().OfType<DataGrid>().Single().IsVisible);
        // The button is found by its localized caption, so this depends on the resource string
        // that the view uses.
        var apply = window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, Strings.Wizard_Step3_Preview_Apply));
        Assert.True(apply.IsEnabled);
        apply.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(applied);
        // Apply both runs the callback and closes the window.
        Assert.False(window.IsVisible);
    }
}
