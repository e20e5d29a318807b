using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// Category synced with the online shop; Id, timestamps and sync fields come from SyncedEntity.
    /// </summary>
    public class ProductCategory: SyncedEntity,IProductCategory
    {
        public long? ThumbMediaId { get; set; }
        /// <summary>
        /// SQLite does not enforce these length limits.
        /// </summary>
        [MaxLength(64)] public string? SKUPrefix { get; set; }
        [MaxLength(64)] public string? SKUPostfix { get; set; }
        [MaxLength(512)] public string? ShortDescription { get; set; }
        public string? Description { get; set; }
        [Required] public ProtectionLevel ProtectionLevel { get; set; }
        [Required] public ProtectionMethods ProtectionMethods { get; set; }
        [MaxLength(1024)] public string? ProtectionValue { get; set; }
        [Required] public VisualStyle VisualStyle { get; set; }
        public DateTime? EndOfCampaign { get; set; }
        /// <summary>
        /// Initialised so Name and Code are never null in memory; [Required] makes both columns NOT
        /// NULL.
        /// </summary>
        [Required][MaxLength(256)] public string Name { get; set; } = string.Empty;
        [Required][MaxLength(256)] public string Code { get; set; } = string.Empty;
    };

}
