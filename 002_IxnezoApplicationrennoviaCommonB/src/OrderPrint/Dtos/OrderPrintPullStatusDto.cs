/*
 * Gives a snapshot of the pull process for polling: a running flag, the current step, the overall
 * percent, a watermark for each pass, and the last run's finish time, outcome and error.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// Live snapshot of the pull orchestrator. Safe to poll at ≥1Hz from a
    /// view model; the orchestration service guarantees a consistent shape
    /// even when no run has ever happened in this session.
    /// </summary>
    public class OrderPrintPullStatusDto : IDto
    {
        public bool IsRunning { get; set; }
        public string? CurrentStep { get; set; }
        /// <summary>
        /// A plain int that this type does not clamp, unlike the percentages in the progress event
        /// args.
        /// </summary>
        public int OverallPercent { get; set; }

        /// <summary>Watermark of the most recent categories pass (this session).</summary>
        public DateTime? LastCategoriesSynced { get; set; }

        /// <summary>Watermark of the most recent orders pass (this session).</summary>
        public DateTime? LastOrdersSynced { get; set; }

        /// <summary>Most recent overall run outcome; null before any run this session.</summary>
        public DateTime? LastRunFinished { get; set; }
        /// <summary>
        /// A nullable bool, so readers must test HasValue before branching on it. LastError is
        /// likewise nullable.
        /// </summary>
        public bool? LastRunSucceeded { get; set; }
        public string? LastError { get; set; }
    }
}
