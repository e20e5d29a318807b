using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Has no Id of its own. MediaId is the only identifier it carries.
/// </summary>
public class MediaThumbnailInfoDto : IDto
{
    /// <summary>Identifier of the media whose thumbnail is described.</summary>
    public long MediaId { get; set; }

    /// <summary>Path of the thumbnail.</summary>
    public string? ThumbnailPath { get; set; }
}
