/*
 * Display style for a category; Default (0) applies when the value is unset.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum VisualStyle : byte
    {
        Default = 0,
        Products = 1,
        Categories = 2,
        Both = 3,
    }
}
