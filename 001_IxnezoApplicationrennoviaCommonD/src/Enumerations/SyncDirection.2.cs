namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum SyncDirection : byte
{
    /// <summary>
    /// Bidirectional is 3, the combination of ToProd (1) and FromProd (2) bits, though the enum is
    /// not marked Flags.
    /// </summary>
    None = 0,
    ToProd = 1,
    FromProd = 2,
    Bidirectional = 3
}
