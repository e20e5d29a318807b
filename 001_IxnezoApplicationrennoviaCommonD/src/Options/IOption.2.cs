namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Options;

/// <summary>
/// Read-only settings; thumbnail width and height are in the units the media code uses for
/// resizing.
/// </summary>
public interface IOption
{
    string MediaRepositoryPath { get; }
    string DatabaseFilePath { get; }
    int MediaThumbnailWidth { get; }
    int MediaThumbnailHeight { get; }
    bool DebugMode { get; }
    /// <summary>
    /// Page size used for list views.
    /// </summary>
    int ViewPageSize { get; }
    string WatermarkFilePath { get; }
}
