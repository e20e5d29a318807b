namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum MandatoryProductType : byte
{
    /// <summary>
    /// OnePerCart is 0 and so is the default when the field is not set.
    /// </summary>
    OnePerCart = 0,
    OnePerProduct = 1
}
