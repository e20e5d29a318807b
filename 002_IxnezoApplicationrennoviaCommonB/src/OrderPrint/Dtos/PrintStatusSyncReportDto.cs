/*
 * Summarizes one pass that pushes queued print-status changes: how many queue rows were drained,
 * how many still await a retry, and a detail row for each failure.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// Summary of one push pass. Mirrors the shape of
    /// <see cref="OrderPrintPullReportDto"/> so the manual sync screen can
    /// reuse the same result-log widget.
    /// </summary>
    public class PrintStatusSyncReportDto : IDto
    {
        public int Drained { get; set; }
        public int RetriesPending { get; set; }
        /// <summary>
        /// This list is get-only and starts empty, so it cannot be replaced. A pass with no
        /// failures hands back an empty list.
        /// </summary>
        public List<PrintStatusSyncFailureDto> Failed { get; } = new();
    }

    /// <summary>
    /// Retained per-row failure. <see cref="LastError"/> preserves the most
    /// recent failure reason so the manual screen does not have to JOIN
    /// audit rows.
    /// </summary>
    public class PrintStatusSyncFailureDto : IDto
    {
        /// <summary>
        /// Identifies a failed row by its queue id, local order item id and the two WP ids. It also
        /// records the status it tried to set, the attempt count and the last error text, which
        /// defaults to "".
        /// </summary>
        public long QueueRowId { get; set; }
        public long OrderItemId { get; set; }
        public long OrderWpId { get; set; }
        public long ItemWpId { get; set; }
        public PrintStatusEnum TargetStatus { get; set; }
        public int Attempts { get; set; }
        public string LastError { get; set; } = string.Empty;
    }
}
