namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

/// <summary>Product types.</summary>
public enum ProductTypeEnum : byte
{
    /// <summary>
    /// Values are explicit bytes, so stored numbers stay stable.
    /// </summary>
    Simple = 0,
    Variable = 1,
}
