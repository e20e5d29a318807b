/*
 * Describes a product category record. The base interfaces supply identity, tracking and sync
 * fields, while the members here carry naming, SKU affixes, access protection and display
 * settings.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IProductCategory : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
    {
        long? ThumbMediaId { get; set; }
        string? Name { get; set; }
        string? Code { get; set; }
        string? SKUPrefix { get; set; }
        string? SKUPostfix { get; set; }
        string? ShortDescription { get; set; }
        string? Description { get; set; }
        ProtectionLevel ProtectionLevel { get; set; }
        /// <summary>
        /// Holds a combination of flags, unlike the single-valued ProtectionLevel above.
        /// </summary>
        ProtectionMethods ProtectionMethods { get; set; }
        string? ProtectionValue { get; set; }
        VisualStyle VisualStyle { get; set; }
        DateTime? EndOfCampaign { get; set; }
    }
}
