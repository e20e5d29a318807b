/*
 * Records one order pull run: start and finish times, the counts of categories, tree-node links,
 * orders and order items pulled, and a success flag with an optional message.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// Summary of a completed pull run. Returned by
    /// <see cref="IOrderPrintService.PullOrdersAsync"/> and reused by the
    /// result-log section of the Orders Sync screen.
    /// </summary>
    public class OrderPrintPullReportDto : IDto
    {
        public DateTime StartedAt { get; set; }
        public DateTime FinishedAt { get; set; }

        public int CategoriesPulled { get; set; }
        public int TreeNodesLinked { get; set; }
        public int OrdersPulled { get; set; }
        public int OrderItemsPulled { get; set; }

        /// <summary>
        /// Defaults to false, so a report that was never explicitly marked as succeeded reads as
        /// failed.
        /// </summary>
        public bool Succeeded { get; set; }
        public string? Message { get; set; }
    }
}
