using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views
{
    public partial class SyncQueuePanel : UserControl
    {
        /// <summary>
        /// DataContext must be a SyncQueuePanelViewModel, because the XAML compiles its bindings
        /// against that type.
        /// </summary>
        public SyncQueuePanel()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
