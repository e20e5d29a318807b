using System;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;

using General;

/// <summary>
/// Filter DTO for the media library. Allows filtering by category
/// and by ranges of file metadata.
/// </summary>
public class MediaFilterDto : IFilter
{
    public long? MediaCategoryId { get; set; }
    /// <summary>
    /// The category filter applies only when this is true; a null MediaCategoryId together with
    /// true can therefore mean filtering for media with no category.
    /// </summary>
    public bool FilterByCategory { get; set; }

    /// <summary>
    /// Each Min/Max pair gives a range bound, and null means that bound is not applied.
    /// </summary>
    public long? MinFileSize { get; set; }
    public long? MaxFileSize { get; set; }

    public string? FileNameContains { get; set; }

    public int? MinWidth { get; set; }
    public int? MaxWidth { get; set; }
    public int? MinHeight { get; set; }
    public int? MaxHeight { get; set; }
    public int? MinDpiW { get; set; }
    public int? MaxDpiW { get; set; }
    public int? MinDpiH { get; set; }
    public int? MaxDpiH { get; set; }
    public int? MinColorDepth { get; set; }
    public int? MaxColorDepth { get; set; }

    public DateTime? MinCreated { get; set; }
    public DateTime? MaxCreated { get; set; }

    /// <summary>
    /// Null leaves the flag unfiltered.
    /// </summary>
    public bool? IsRaw { get; set; }
    public bool? IsWatermarked { get; set; }
}
