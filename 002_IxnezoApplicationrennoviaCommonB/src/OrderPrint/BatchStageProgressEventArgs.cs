/*
 * Holds the settable progress data for batch staging: a done/total count, the destination being
 * worked on, and the state of the row just finished.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint
{
    /// <summary>
    /// Progress callback args for <see cref="IOrderPrintService.BatchStageAsync"/>.
    /// Raised once before each row (with <see cref="CurrentDestination"/>
    /// populated) and once after each row (with <see cref="LastState"/> populated).
    /// </summary>
    public class BatchStageProgressEventArgs : EventArgs
    {
        public int Done { get; set; }
        public int Total { get; set; }
        public string? CurrentDestination { get; set; }
        /// <summary>
        /// This enum is not nullable, so in a before-row event it holds whatever value the raiser
        /// left there. If the raiser never sets it, that is default(StagedItemState).
        /// </summary>
        public StagedItemState LastState { get; set; }
    }
}
