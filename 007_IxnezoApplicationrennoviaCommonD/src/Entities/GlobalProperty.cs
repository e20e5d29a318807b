using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A synced property definition that category-specific properties refer to by Id.
    /// </summary>
    public class GlobalProperty : SyncedEntity, IGlobalProperty
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [Required]
        [MaxLength(256)]
        public string Code { get; set; } = string.Empty;

        public string? Description { get; set; }

        /// <summary>
        /// Null when the property has no parent.
        /// </summary>
        public long? ParentPropertyId { get; set; }
    }
}
