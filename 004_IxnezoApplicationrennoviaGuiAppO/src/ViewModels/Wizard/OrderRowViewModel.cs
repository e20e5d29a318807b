using System;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One row in (1.1)'s unified orders grid. Wraps a <c>PrintOrderCacheDto</c> with a
    /// UI-only selection flag so the user can multi-select rows and feed the set forward
    /// to (1.2) / (1.3) as the staging "order filter".
    /// </summary>
    public class OrderRowViewModel : BaseViewModel
    {
        private bool _isSelected;

        /// <summary>Primary key of the wrapped <c>PrintOrderCacheDto</c>.</summary>
        public long Id { get; set; }

        /// <summary>Upstream WooCommerce primary key.</summary>
        public long WpId { get; set; }

        public string OrderNumber { get; set; } = string.Empty;
        public string Customer { get; set; } = string.Empty;

        /// <summary>Source <c>PrintOrderCacheDto.Created</c> timestamp; UTC.</summary>
        public DateTime Created { get; set; }

        /// <summary>Number of print-item cache rows attached to the order; used for grid display only.</summary>
        public int ItemCount { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
