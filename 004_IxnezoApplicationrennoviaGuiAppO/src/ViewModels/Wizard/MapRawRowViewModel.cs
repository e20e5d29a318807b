using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One row in the Map-RAW grid after a scan. Holds the order/product/format
    /// identification (carried through from the underlying <see cref="PrintOrderItemCacheDto"/>),
    /// the matched RAW stem, its resolved path on disk, and the resulting match state.
    /// </summary>
    public class MapRawRowViewModel : BaseViewModel
    {
        private string _stem = string.Empty;
        private string _resolvedPath = string.Empty;
        private PrintRawMatchState _state;

        /// <summary><see cref="PrintOrderItemCacheDto.Id"/> — primary key for the underlying cache row.</summary>
        public long ItemId { get; set; }

        /// <summary><see cref="PrintOrderItemCacheDto.IdOrder"/>.</summary>
        public long OrderId { get; set; }

        /// <summary><see cref="PrintOrderItemCacheDto.OrderNumber"/> (display).</summary>
        public string OrderNumber { get; set; } = string.Empty;

        /// <summary><see cref="PrintOrderItemCacheDto.ProductName"/>.</summary>
        public string ProductName { get; set; } = string.Empty;

        /// <summary><see cref="PrintOrderItemCacheDto.FormatName"/>.</summary>
        public string Format { get; set; } = string.Empty;

        /// <summary>Stem used as the search key (sku for POD, product-name fallback).</summary>
        public string Stem
        {
            get => _stem;
            set => SetProperty(ref _stem, value);
        }

        /// <summary>Full on-disk path of the matched RAW. Empty when no match.</summary>
        public string ResolvedPath
        {
            get => _resolvedPath;
            set => SetProperty(ref _resolvedPath, value);
        }

        public PrintRawMatchState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value))
                {
                    OnPropertyChanged(nameof(StateLabel));
                }
            }
        }

        /// <summary>
        /// Follows State through the notification raised in its setter.
        /// </summary>
        public string StateLabel => MapStateToLabel(_state);

        private static string MapStateToLabel(PrintRawMatchState s)
        {
            // This local is never used; the labels come from the Strings resource properties
            // directly.
            var strings = Strings.Culture;
            return s switch
            {
                PrintRawMatchState.Matched => Strings.MatchState_Matched,
                PrintRawMatchState.MissingThumb => Strings.MatchState_MissingThumb,
                PrintRawMatchState.MissingRaw => Strings.MatchState_MissingRaw,
                PrintRawMatchState.Ambiguous => Strings.MatchState_Ambiguous,
                PrintRawMatchState.AlreadyStaged => Strings.MatchState_AlreadyStaged,
                _ => s.ToString(),
            };
        }

        public int Quantity { get; set; }
    }
}
