using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

/// <summary>The metadata part sent with an uploaded file.</summary>
public class MediaUploadMetadataDto : IDto
{
    public string? Name { get; set; }
    public long FileSize { get; set; }
    public string? MediaCategoryExtRef { get; set; }
}
