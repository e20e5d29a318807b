using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Has no Id of its own; the pair of GlobalPropertyId and ProductCategoryId identifies a row, as
/// the repository's Get and Delete by both keys show.
/// </summary>
public interface IProductCategoryProperty : IBaseEntity
{
    // Superkey
    long GlobalPropertyId { get; set; }
    /// <summary>
    /// Price is set per category for a global property, so one property can cost differently in
    /// each category.
    /// </summary>
    long ProductCategoryId { get; set; }

    // Content
    decimal Price { get; set; }
}
