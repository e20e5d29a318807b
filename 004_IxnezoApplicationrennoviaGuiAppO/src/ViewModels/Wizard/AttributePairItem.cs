using System.Collections.ObjectModel;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductAttributes;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One (taxonomy, slug) pair within a state-matrix (intersection) entry.
    /// <see cref="SelectedTaxonomy"/>'s <see cref="ProductAttributeDto.Terms"/>
    /// drive the cascading <see cref="AvailableTerms"/> in the second column.
    /// </summary>
    public class AttributePairItem : BaseViewModel
    {
        private ProductAttributeDto? _selectedTaxonomy;
        private ProductAttributeTermDto? _selectedTerm;

        /// <summary>Taxonomy chosen in the first column of the side-by-side picker popup.</summary>
        public ProductAttributeDto? SelectedTaxonomy
        {
            get => _selectedTaxonomy;
            set
            {
                // Taxonomy and AvailableTerms are computed from this field, so both are
                // re-announced whenever the selection changes.
                if (SetProperty(ref _selectedTaxonomy, value))
                {
                    OnPropertyChanged(nameof(Taxonomy));
                    OnPropertyChanged(nameof(AvailableTerms));
                    // The old term belongs to the previous taxonomy, so it is cleared; this goes
                    // through the setter so Slug is re-announced as empty.
                    SelectedTerm = null;
                }
            }
        }

        public ProductAttributeTermDto? SelectedTerm
        {
            get => _selectedTerm;
            set
            {
                if (SetProperty(ref _selectedTerm, value))
                {
                    // Slug is computed from the selected term and has no change notification of
                    // its own.
                    OnPropertyChanged(nameof(Slug));
                }
            }
        }

        /// <summary>
        /// Empty string rather than null, so bindings always see text while nothing is picked.
        /// </summary>
        public string Taxonomy => _selectedTaxonomy?.Taxonomy ?? string.Empty;
        public string Slug => _selectedTerm?.Slug ?? string.Empty;

        /// <summary>Terms belonging to the selected taxonomy, for the second picker column.</summary>
        public ObservableCollection<ProductAttributeTermDto> AvailableTerms => _selectedTaxonomy?.Terms is { } terms
            ? new ObservableCollection<ProductAttributeTermDto>(terms)
            : new ObservableCollection<ProductAttributeTermDto>();
    }
}
