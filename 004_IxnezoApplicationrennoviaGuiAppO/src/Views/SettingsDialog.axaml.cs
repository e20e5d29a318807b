using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class SettingsDialog : Window
{
	public SettingsDialog()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}

	/// <summary>
	/// Closing discards unsaved edits.
	/// </summary>
	private void OnCloseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
	{
		Close();
	}

	/// <summary>
	/// Resolves the view model from the container on each open; the dialog is modal, so this task
	/// completes only after the window closes.
	/// </summary>
	public static async Task ShowDialog(Window owner)
	{
		var vm = App.GetRequiredService<SettingsViewModel>();
		var dlg = new SettingsDialog { DataContext = vm };
		await dlg.ShowDialog<object>(owner);
	}
}
