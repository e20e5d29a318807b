/*
 * Holds the input for batch staging: an ordered list of aggregation segments and one row per local
 * order item. Each row carries the order number, optional invoice email, category id and name,
 * variant, quantity and source path. Aggregations starts as null through default!, so a caller
 * that never assigns it sends null.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// One row selected for batch staging. Carries the human-readable bits
    /// the destination path formatter needs plus the source raw path, so
    /// the service does not have to re-run the tree walk per row.
    /// </summary>
    public class BatchStageRequestRowDto : IDto
    {
        public long LocalItemId { get; set; }
        public string OrderNumber { get; set; } = string.Empty;
        public string? InvoiceEmail { get; set; }
        /// <summary>
        /// The category id may be null, while ProductCategoryName defaults to an empty string. The
        /// name is therefore never null unless a caller sets it so.
        /// </summary>
        public long? ProductCategoryId { get; set; }
        public string ProductCategoryName { get; set; } = string.Empty;
        public string Variant { get; set; } = string.Empty;
        public int Quantity { get; set; }
        public string SourceRawPath { get; set; } = string.Empty;
    }

    /// <summary>
    /// Envelope for <see cref="IOrderPrintService.BatchStageAsync"/> carrying
    /// the aggregation tree the client selected plus one row per item to stage.
    /// </summary>
    public class BatchStageRequestDto : IDto
    {
        /// <summary>
        /// Ordered tree—outermost first. Total length must equal 4; null or
        /// missing entries cause the request to fail validation.
        /// </summary>
        public IReadOnlyList<AggregationSegment> Aggregations { get; set; } = default!;

        public List<BatchStageRequestRowDto> Rows { get; } = new();
    }
}
