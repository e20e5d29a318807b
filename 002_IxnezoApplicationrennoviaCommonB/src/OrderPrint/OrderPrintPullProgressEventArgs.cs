/*
 * Holds an init-only snapshot of pull progress. Unlike the sync and update args, OverallPercent is
 * not clamped here.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint
{
    public class OrderPrintPullProgressEventArgs : EventArgs
    {
        public int Done { get; init; }
        public int Total { get; init; }
        public int OverallPercent { get; init; }
        public string Step { get; init; } = string.Empty;
    }
}
