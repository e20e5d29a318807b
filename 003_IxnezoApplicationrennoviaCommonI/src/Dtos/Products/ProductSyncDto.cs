/*
 * One product as IProductClient lists, creates and updates it, with its ids, texts, price, sync
 * bookkeeping, type and links to other records by extRef.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

/// <summary>A product as the shop syncs it.</summary>
public class ProductSyncDto : IDto
{
    public long? PmnfId { get; set; }
    public long WpId { get; set; }
    public string? ExtRef { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    public string? Sku { get; set; }
    public decimal Price { get; set; }
    public string? ShortDescription { get; set; }
    public string? Description { get; set; }
    public int SyncVersion { get; set; }
    public DateTime? LastSynced { get; set; }
    public long? ParentPmnfId { get; set; }
    /// <summary>
    /// Category, thumbnail, raw media and origin property are all named by extRef strings, not
    /// numeric ids.
    /// </summary>
    public string? ProductCategoryExtRef { get; set; }
    public string? ThumbMediaExtRef { get; set; }
    public string? RawMediaExtRef { get; set; }
    public string? OriginPropertyExtRef { get; set; }
    public ProductTypeEnum ProductType { get; set; }
    public SyncSourceEnum SyncSource { get; set; }
    /// <summary>
    /// Deleted and Trashed are separate flags; ProductListQueryDto can filter on TrashedSince.
    /// </summary>
    public bool Deleted { get; set; }
    public bool Trashed { get; set; }
}
