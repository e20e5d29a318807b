using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Every media row carries the sync contract as well as tracking.
/// </summary>
public interface IMedia : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
{
    long? SourceMediaId { get; set; }
    long? MediaCategoryId { get; set; }
    string Name { get; set; }
    string FileName { get; set; }
    /// <summary>
    /// Held as an int, so sizes cap at 2,147,483,647 bytes. MediaDto uses the same type.
    /// </summary>
    int FileSize { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    int ColorDepth { get; set; }
    int DpiW { get; set; }
    int DpiH { get; set; }
    bool IsRaw { get; set; }
    bool IsWatermarked { get; set; }
    string StoragePath { get; set; }
}
