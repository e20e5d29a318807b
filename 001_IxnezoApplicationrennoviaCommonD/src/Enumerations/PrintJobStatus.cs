/*
 * Print job state held in IPrintJob.Status; the default value is Pending (0).
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum PrintJobStatus : byte
    {
        Pending = 0,
        Printing = 1,
        Completed = 2,
        Failed = 3,
        Cancelled = 4,
    }
}
