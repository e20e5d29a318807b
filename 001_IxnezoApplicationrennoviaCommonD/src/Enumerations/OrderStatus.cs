/*
 * Order lifecycle states stored as a byte. An unset value reads as Concept (0), and
 * IOrderRepository.GetByStatus filters on these values.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum OrderStatus : byte
    {
        Concept = 0,
        WaitForPay = 1,
        WaitForProcessing = 2,
        Processing = 3,
        PrepareForPrinting = 4,
        InPrinting = 5,
        Completed = 6,
        Canceled = 7,
        Returned = 8,
        Failed = 9,
    }
}
