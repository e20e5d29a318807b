/*
 * Read-only application settings: media and database file locations, thumbnail size, a debug
 * switch, the page size for views and a watermark file path.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Options
{
    public interface IOption
    {
        string MediaRepositoryPath { get; }
        string DatabaseFilePath { get; }
        int MediaThumbnailWidth { get; }
        int MediaThumbnailHeight { get; }
        bool DebugMode { get; }
        int ViewPageSize { get; }
        string WatermarkFilePath { get; }
    }
}
