using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Same rule as the other IDto classes: keep a public parameterless constructor for the result
/// interfaces.
/// </summary>
public class MediaDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    public long? SourceMediaId { get; set; }
    public long? MediaCategoryId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    /// <summary>
    /// The size is a byte count held in an int, so files above 2,147,483,647 bytes (about 2 GB)
    /// cannot be represented.
    /// </summary>
    public int FileSize { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int ColorDepth { get; set; }
    public int DpiW { get; set; }
    public int DpiH { get; set; }
    public bool IsRaw { get; set; }
    public bool IsWatermarked { get; set; }
    public string StoragePath { get; set; } = string.Empty;
    public bool Transient { get; set; }
}
