/*
 * Colour output modes stored as a byte; Color (0) is the default value.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum ColorMode : byte
    {
        Color = 0,
        BlackAndWhite = 1,
        Grayscale = 2,
    }
}
