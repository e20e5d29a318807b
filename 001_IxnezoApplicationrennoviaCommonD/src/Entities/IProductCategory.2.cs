using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Category record that is both tracked and synced with the shop, so it carries ExtRef, SyncVersion
/// and a Deleted flag as well as Created/Changed.
/// </summary>
public interface IProductCategory : IIdEntity, ITrackedEntity, ISyncedEntity
{
    // References
    long? ThumbMediaId { get; set; }

    // Identity
    string Name { get; set; }
    string Code { get; set; }

    // SKU
    string? SKUPrefix { get; set; }
    string? SKUPostfix { get; set; }

    // Content
    string? ShortDescription { get; set; }
    string? Description { get; set; }

    // Protection
    ProtectionLevel ProtectionLevel { get; set; }
    /// <summary>
    /// Flags value, so several methods can be combined; ProtectionValue holds the data the chosen
    /// methods check against.
    /// </summary>
    ProtectionMethods ProtectionMethods { get; set; }
    string? ProtectionValue { get; set; }

    // Display
    VisualStyle VisualStyle { get; set; }

    // Campaign
    DateTime? EndOfCampaign { get; set; }
}
