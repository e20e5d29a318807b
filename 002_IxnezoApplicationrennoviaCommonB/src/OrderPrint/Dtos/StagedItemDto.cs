/*
 * Records the outcome for one destination file of a staging run: the source and destination paths,
 * its state, the bytes copied and an optional error message.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// One row per destination file touched by a stage run. A media with
    /// OrderQuantity=3 and no sub-category produces three rows; with sub-category,
    /// one row.
    /// </summary>
    public class StagedItemDto : IDto
    {
        /// <summary>Local <c>OrderItem.Row.Id</c> this row was staged for.</summary>
        public long LocalItemId { get; set; }

        /// <summary>1..OrderQuantity within the item, or 0 when the row contributes only to the pick list.</summary>
        public int Ordinal { get; set; }

        /// <summary>
        /// Both paths default to empty strings rather than null.
        /// </summary>
        public string SourcePath { get; set; } = string.Empty;
        public string DestinationPath { get; set; } = string.Empty;

        public StagedItemState State { get; set; }
        /// <summary>
        /// A long, so copies larger than int's 2,147,483,647 bytes still count correctly.
        /// ErrorMessage stays null unless it is set.
        /// </summary>
        public long BytesCopied { get; set; }
        public string? ErrorMessage { get; set; }
    }
}
