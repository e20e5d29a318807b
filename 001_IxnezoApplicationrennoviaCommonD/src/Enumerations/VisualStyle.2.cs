namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum VisualStyle : byte
{
    /// <summary>
    /// Default (0) is used when no style is chosen; Both (3) combines Products and Categories.
    /// </summary>
    Default = 0,
    Products = 1,
    Categories = 2,
    Both = 3
}
