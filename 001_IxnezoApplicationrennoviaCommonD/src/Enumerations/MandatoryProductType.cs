/*
 * How often a mandatory product applies; OnePerCart (0) is the default.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum MandatoryProductType : byte
    {
        OnePerCart = 0,
        OnePerProduct = 1,
    }
}
