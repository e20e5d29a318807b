namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One row in the category-filter dialog (held in a scrollable checkbox list).
    /// <see cref="Id"/> is the WC category ID, <see cref="Name"/> the display label,
    /// <see cref="IndentedName"/> the padded list label, and <see cref="IsSelected"/> its tick state.
    /// </summary>
    public class CategoryFilterItem : BaseViewModel
    {
        private bool _isSelected;

        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Filled in by the caller; this class never derives it from Name.
        /// </summary>
        public string IndentedName { get; set; } = string.Empty;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
