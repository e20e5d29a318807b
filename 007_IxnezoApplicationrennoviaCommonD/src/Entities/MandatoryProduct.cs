using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// Represents a record in the MandatoryProduct table.
    /// </summary>
    [PrimaryKey(nameof(ProductCategoryId), nameof(ProductId))]
    public class MandatoryProduct : BaseEntity, IMandatoryProduct
    {
        /// <summary>
        /// Together with ProductId this forms the composite key, so a product can be mandatory only
        /// once per category.
        /// </summary>
        [Required]
        public long ProductCategoryId { get; set; }

        [Required]
        public long ProductId { get; set; }

        /// <summary>
        /// Amount and Type apply to this single category and product pairing.
        /// </summary>
        [Required]
        public int Amount { get; set; }

        [Required]
        public MandatoryProductType Type { get; set; }
    }
}
