using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One row in (1.1)'s order-items grid. Wraps a <c>PrintOrderItemCacheDto</c> with a
    /// UI-only selection flag so the user can multi-select items with Ctrl/Shift+Click
    /// and Space. The selection set is the input to the SKU-tree wizard's "Proceed" step.
    /// </summary>
    public class OrderItemRowViewModel : BaseViewModel
    {
        private bool _isSelected;

        /// <summary>Primary key of the wrapped <c>PrintOrderItemCacheDto</c>.</summary>
        public long Id { get; set; }

        /// <summary>Parent order id, 0 for standalone items.</summary>
        public long OrderId { get; set; }

        /// <summary>Display label for the parent order (<c>"—"</c> for standalone items).</summary>
        public string OrderNumber { get; set; } = string.Empty;

        public string ProductName { get; set; } = string.Empty;
        public string Variant { get; set; } = string.Empty;
        public string Sku { get; set; } = string.Empty;
        public string CategoryName { get; set; } = string.Empty;
        public PrintStatusEnum PrintStatus { get; set; }

        /// <summary>
        /// Read-only and computed from PrintStatus, which has no change notification, so the label
        /// only refreshes when the row is rebuilt.
        /// </summary>
        public string PrintStatusLabel => PrintStatus switch
        {
            PrintStatusEnum.PendingPrint => Strings.PrintStatus_PendingPrint,
            PrintStatusEnum.InPrint => Strings.PrintStatus_InPrint,
            PrintStatusEnum.DonePrint => Strings.PrintStatus_DonePrint,
            PrintStatusEnum.SkipPrint => Strings.PrintStatus_SkipPrint,
            _ => PrintStatus.ToString()
        };

        /// <summary>
        /// Only this flag raises change notification; the data fields are set once when the row is
        /// built.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
