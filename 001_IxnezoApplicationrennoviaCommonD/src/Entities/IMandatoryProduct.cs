using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Extends only IBaseEntity, without IIdEntity, ITrackedEntity or ISyncedEntity.
/// </summary>
public interface IMandatoryProduct : IBaseEntity
{
    long ProductCategoryId { get; set; }
    long ProductId { get; set; }
    int Amount { get; set; }
    MandatoryProductType Type { get; set; }
}
