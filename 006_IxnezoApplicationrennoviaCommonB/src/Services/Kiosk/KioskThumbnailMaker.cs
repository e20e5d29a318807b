/*
 * Makes a size-limited JPEG copy of an image file in one static call. It checks both paths, makes
 * sure the target folder exists and loads the source. It shrinks the image proportionally only
 * when an edge is over the limit, then always writes through an explicit JPEG encoder, whatever
 * extension the destination has.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Processing;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Kiosk;

/// <summary>
/// Generates a small JPEG thumbnail from an image source file using ImageSharp.
/// </summary>
public static class KioskThumbnailMaker
{
    /// <summary>
    /// Resizes <paramref name="sourcePath"/> and saves a JPEG to <paramref name="destinationPath"/>, with the longest
    /// edge no more than <paramref name="longestEdge"/>. Throws on a missing/unreadable source.
    /// </summary>
    /// <param name="sourcePath">Path of the original image file.</param>
    /// <param name="destinationPath">Where the JPEG thumbnail is going to be saved.</param>
    /// <param name="longestEdge">Maximum edge of the longest side in pixels (never less than 64).</param>
    public static void Create(string sourcePath, string destinationPath, int longestEdge)
    {
        if (string.IsNullOrWhiteSpace(sourcePath))
            throw new ArgumentNullException(nameof(sourcePath));
        if (string.IsNullOrWhiteSpace(destinationPath))
            throw new ArgumentNullException(nameof(destinationPath));

        // For a bare file name the directory part is empty, so no folder is created and the file
        // is written relative to the working directory.
        var dir = Path.GetDirectoryName(destinationPath);

        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            Directory.CreateDirectory(dir);

        using var image = Image.Load(sourcePath);

        // Never go below 64 px on the longest edge.
        var target = Math.Max(64, longestEdge);
        var width = image.Width;
        var height = image.Height;

        // Images already within the limit keep their size and are only re-encoded; e.g. 4000x3000
        // with target 256 gives ratio min(0.064, 0.0853) = 0.064, so 256x192.
        if (width > target || height > target)
        {
            // Proportional resize without enlarging.
            var ratio = Math.Min(target / (double)width, target / (double)height);
            // The cast truncates, and Max(1, ...) keeps a very thin image from reaching zero, e.g.
            // 10000x10 at 256 gives a height of 0.256, stored as 1.
            width = Math.Max(1, (int) (width * ratio));
            height = Math.Max(1, (int) (height * ratio));

            image.Mutate(x => x.Resize(width, height));
        }

        // A moderate JPEG quality is plenty for a tiny thumbnail.
        image.Save(destinationPath, new JpegEncoder { Quality = 85 });
    }
}
