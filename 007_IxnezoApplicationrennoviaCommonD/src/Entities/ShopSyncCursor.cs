using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    public class ShopSyncCursor: TrackedEntity, IShopSyncCursor
    {
        /// <summary>
        /// `required` makes callers set EntityType and Direction when creating the cursor.
        /// </summary>
        [Required][MaxLength(64)] public required string EntityType { get; set; } = string.Empty;
        [Required] public required SyncDirection Direction { get; set; }
        /// <summary>
        /// Nullable columns, so a cursor can be stored with neither value set.
        /// </summary>
        public DateTime? LastSynced { get; set; }
        public long? LastSessionId { get; set; }
    }
}
