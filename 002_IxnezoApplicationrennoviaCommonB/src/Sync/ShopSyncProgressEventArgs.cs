/*
 * Reports shop sync progress as a step label, a done/total count and an overall percent. The
 * constructor clamps the percent to 0..100, so 250 becomes 100, but keeps Done and Total
 * unchecked.
 */
using System;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync
{
    public class ShopSyncProgressEventArgs : EventArgs
    {
        public string Step { get; }
        public int Done { get; }
        public int Total { get; }
        public int OverallPercent { get; }

        public ShopSyncProgressEventArgs(string step, int done, int total, int overallPercent)
        {
            Step = step;
            Done = done;
            Total = total;
            OverallPercent = Math.Clamp(overallPercent, 0, 100);
        }
    }
}
