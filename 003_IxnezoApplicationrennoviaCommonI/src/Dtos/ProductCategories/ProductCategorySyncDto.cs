/*
 * One product category as IProductCategoryClient lists, creates and updates it. It holds its ids,
 * texts, SKU affixes, protection settings, parent and thumbnail links and sync flags.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>A product category as the shop syncs it.</summary>
public class ProductCategorySyncDto : IDto
{
    public long? PmnfId { get; set; }
    public long WpId { get; set; }
    public string? ExtRef { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    public string? Description { get; set; }
    public string? ShortDescription { get; set; }
    public string? SkuPrefix { get; set; }
    public string? SkuPostfix { get; set; }
    /// <summary>
    /// The three protection fields are plain strings.
    /// </summary>
    public string? ProtectionLevel { get; set; }
    public string? ProtectionMethods { get; set; }
    public string? ProtectionValue { get; set; }
    public string? VisualStyle { get; set; }
    public string? EndOfCampaign { get; set; }
    public int SyncVersion { get; set; }
    public DateTime? LastSynced { get; set; }
    /// <summary>
    /// The parent is named three ways, by ParentPmnfId, ParentWpId and ParentExtRef, and each is
    /// nullable.
    /// </summary>
    public long? ParentPmnfId { get; set; }
    public long? ParentWpId { get; set; }
    public string? ParentExtRef { get; set; }
    /// <summary>
    /// The thumbnail is a media record referenced by its extRef string.
    /// </summary>
    public string? ThumbMediaExtRef { get; set; }
    public SyncSourceEnum SyncSource { get; set; }
    public bool Deleted { get; set; }
}
