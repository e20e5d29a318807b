using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// Tracked but not synced, so there is no ExtRef, SyncVersion or Deleted flag.
    /// </summary>
    public class ProductTree: TrackedEntity,IProductTree
    {
        /// <summary>
        /// Nullable, so a node can exist without a parent.
        /// </summary>
        public long? ParentProductTreeId { get; set; }
        [Required] public long ProductCategoryId { get; set; }
    }
}
