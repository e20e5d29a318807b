/*
 * Carries the optional filters of a sync-log search as nullable properties: entity type, action,
 * level and free-text search, several ids, and a Since/Until time range.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

/// <summary>Filters of a sync-log search.</summary>
public class SyncLogQueryDto : IDto
{
    public string? EntityType { get; set; }
    public string? Action { get; set; }
    public string? Level { get; set; }
    public long? SessionId { get; set; }
    public long? ApiKeyId { get; set; }
    public long? PmnfId { get; set; }
    public long? WpId { get; set; }
    public DateTime? Since { get; set; }
    public DateTime? Until { get; set; }
    public string? Search { get; set; }
}
