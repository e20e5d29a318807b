/*
 * One media record as IMediaClient reads, updates and uploads it, with its ids, file facts, links
 * to other records by extRef and sync flags.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

/// <summary>A media record as the shop syncs it.</summary>
public class MediaSyncDto : IDto
{
    public long? PmnfId { get; set; }
    public long WpId { get; set; }
    public string? ExtRef { get; set; }
    public string? Name { get; set; }
    public string? FileName { get; set; }
    public int FileSize { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int ColorDepth { get; set; }
    public int DpiW { get; set; }
    public int DpiH { get; set; }
    public bool IsRaw { get; set; }
    public bool IsWatermarked { get; set; }
    public string? StoragePath { get; set; }
    public string? Url { get; set; }
    /// <summary>
    /// MediaCategoryExtRef and SourceMediaExtRef point to a media category and to another media
    /// record as extRef strings, not numeric ids.
    /// </summary>
    public string? MediaCategoryExtRef { get; set; }
    public string? SourceMediaExtRef { get; set; }
    public int SyncVersion { get; set; }
    public DateTime? LastSynced { get; set; }
    public SyncSourceEnum SyncSource { get; set; }
    /// <summary>
    /// Deleted and Trashed are separate flags.
    /// </summary>
    public bool Deleted { get; set; }
    public bool Trashed { get; set; }
}
