namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum OrderStatus : byte
{
    /// <summary>
    /// Values are persisted as bytes; add new states at the end rather than renumbering.
    /// </summary>
    Concept = 0,
    WaitForPay = 1,
    WaitForProcessing = 2,
    Processing = 3,
    PrepareForPrinting = 4,
    InPrinting = 5,
    Completed = 6,
    Canceled = 7,
    Returned = 8,
    Failed = 9
}
