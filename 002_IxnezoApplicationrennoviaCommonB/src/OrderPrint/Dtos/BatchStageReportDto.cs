/*
 * Tallies one batch staging run: start and finish times, counters for each outcome, and the
 * StagedItemDto rows for each destination.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// Result of a batch stage run. Per-item rows are retained so the UI can
    /// show "15 staged / 3 already present / 1 failed" with specifics on the
    /// failures inline.
    /// </summary>
    public class BatchStageReportDto : IDto
    {
        public DateTime StartedAt { get; set; }
        public DateTime FinishedAt { get; set; }

        public int StagedCount { get; set; }
        public int AlreadyStagedCount { get; set; }
        public int HashMismatchCount { get; set; }
        public int FailedCount { get; set; }

        /// <summary>
        /// This list is get-only and starts empty, so producers add rows instead of replacing it.
        /// The counters above are separate fields and are not computed from these rows.
        /// </summary>
        public List<StagedItemDto> Items { get; } = new();
    }
}
