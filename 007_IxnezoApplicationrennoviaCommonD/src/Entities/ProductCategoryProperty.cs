using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// Composite key allows one price per global property and category; inserting the same pair
    /// twice violates the key.
    /// </summary>
    [PrimaryKey(nameof(GlobalPropertyId), nameof(ProductCategoryId))]
    public class ProductCategoryProperty: BaseEntity,IProductCategoryProperty
    {
        [Required] public long GlobalPropertyId { get; set; }
        [Required] public long ProductCategoryId { get; set; }
        [Required] public decimal Price { get; set; }
    }
}
