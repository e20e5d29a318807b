namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Stored as a byte, so existing values must keep their numbers.
/// </summary>
public enum ColorMode : byte
{
    Color = 0,
    BlackAndWhite = 1,
    Grayscale = 2
}
