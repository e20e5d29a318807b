namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

/// <summary>
/// Wire strings for product cart-mandatory types.
/// </summary>
public static class MandatoryProductTypeWire
{
    /// <summary>
    /// Exact wire strings; renaming a constant's value changes what is sent.
    /// </summary>
    public const string OnePerCart = "OnePerCart";

    public const string OnePerProduct = "OnePerProduct";
}
