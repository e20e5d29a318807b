namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum PrintQuality : byte
{
    /// <summary>
    /// Draft is the zero default for new profiles.
    /// </summary>
    Draft = 0,
    Normal = 1,
    High = 2
}
