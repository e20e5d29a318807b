/*
 * Access level of a product category; Public (0) is the default.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum ProtectionLevel : byte
    {
        Public = 0,
        Protected = 1,
        Private = 2,
    }
}
