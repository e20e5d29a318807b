/*
 * Quality levels for a printing profile; Draft (0) is the default.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum PrintQuality : byte
    {
        Draft = 0,
        Normal = 1,
        High = 2,
    }
}
