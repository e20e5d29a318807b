namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;

using General;

public class ProductFilterDto : IFilter
{
    /// <summary>
    /// Properties named "Contains" are substring matches; Code is a match on the whole value.
    /// </summary>
    public string? SKUContains { get; set; }
    public string? NameContains { get; set; }
    public string? DescriptionContains { get; set; }
    public string? Code { get; set; }
    public long? ProductCategoryId { get; set; }
    public long? OriginPropertyId { get; set; }
}
