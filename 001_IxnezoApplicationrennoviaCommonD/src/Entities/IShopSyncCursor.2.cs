using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// One cursor per entity type and direction, read and written through GetCursor and SetCursor.
/// </summary>
public interface IShopSyncCursor : IIdEntity, ITrackedEntity
{
    string EntityType { get; set; }
    SyncDirection Direction { get; set; }
    DateTime? LastSynced { get; set; }
    /// <summary>
    /// Null until a sync has run for this entity type and direction.
    /// </summary>
    long? LastSessionId { get; set; }
}
