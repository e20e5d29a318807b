/*
 * Represents one file in the kiosk grid, holding its selection state and an optional thumbnail
 * that it owns and disposes. A stamp of last-write ticks and file length is recorded with each
 * thumbnail. Comparing that stamp against a fresh ReadStamp tells the caller whether the file
 * needs re-rendering. ReleaseThumbnail resets the stamp, so the next check reports a change for
 * any file that exists.
 */
using System;
using System.IO;
using Avalonia.Media.Imaging;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Row-per-file model for the Printer Kiosk grid.
///
/// The Thumbnail is assigned after the view model is added to the list — we start
/// with no thumbnail and let the bitmap pop in once ready.
///
/// Disposal: a Bitmap holds unmanaged bytes; the previous bitmap is disposed when it
/// is replaced or released.
///
/// Live refresh: <see cref="ReadStamp"/> returns (LastWriteTimeUtc.Ticks, Length) and
/// <see cref="SetThumbnail"/> records the stamp the bitmap was rendered against.
/// <see cref="HasChangedOnDisk"/> compares the current stamp to the recorded one.
/// </summary>
public class KioskFileViewModel : BaseViewModel
{
    private bool _isSelected;
    private Bitmap? _thumbnail;
    /// <summary>
    /// Stays at the default (0, 0) until a thumbnail is set, which is the same value ReadStamp
    /// returns for a missing file.
    /// </summary>
    private (long ru, long len) _thumbnailStamp;

    public KioskFileViewModel(string filePath)
    {
        FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        // GetFileName drops the directory part and keeps the extension.
        FileName = Path.GetFileName(filePath);
    }

    /// <summary>Absolute path to the file.</summary>
    public string FilePath { get; }

    /// <summary>Display name shown in the grid.</summary>
    public string FileName { get; }

    /// <summary>
    /// LastWriteTimeUtc + Length combined into a single value tuple. Used to detect
    /// on-disk change and trigger a thumbnail refresh. Returns
    /// (0, 0) when the file is missing or unreadable.
    /// </summary>
    public static (long ru, long len) ReadStamp(string path)
    {
        try
        {
            var fi = new FileInfo(path);
            return fi.Exists ? (fi.LastWriteTimeUtc.Ticks, fi.Length) : (0L, 0L);
        }
        catch
        {
            // Any exception from reading file info, such as an invalid path or denied access,
            // gives the same (0, 0) as a missing file.
            return (0L, 0L);
        }
    }

    /// <summary>
    /// Compares the file's current on-disk stamp to the stamp recorded when the current
    /// thumbnail was rendered. True when they differ.
    /// </summary>
    public bool HasChangedOnDisk()
    {
        var now = ReadStamp(FilePath);
        // Both parts must match. For example, a new row with a stamp of (0, 0) reports true for an
        // existing file and false for a missing one.
        return now.ru != _thumbnailStamp.ru || now.len != _thumbnailStamp.len;
    }

    /// <summary>
    /// Replaces the thumbnail bitmap, records the stamp the bitmap reflects,
    /// and disposes the previous bitmap.
    /// </summary>
    public void SetThumbnail(Bitmap? bitmap, (long ru, long len) stamp)
    {
        var prior = _thumbnail;
        Thumbnail = bitmap;
        _thumbnailStamp = stamp;
        // Passing the bitmap already held only updates the stamp. Disposing it in that case would
        // leave the view bound to a disposed image.
        if (!ReferenceEquals(prior, bitmap))
            prior?.Dispose();      // dispose the OLD bitmap on a bitmap-reference swap
    }

    /// <summary>Two-way bound to the row's CheckBox.</summary>
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    /// <summary>
    /// Thumbnail of the file. Null until one has been assigned.
    /// </summary>
    public Bitmap? Thumbnail
    {
        get => _thumbnail;
        set => SetProperty(ref _thumbnail, value);
    }

    /// <summary>
    /// Releases the bitmap's native resources and clears the recorded stamp.
    /// </summary>
    public void ReleaseThumbnail()
    {
        var prior = _thumbnail;
        // The property is cleared before disposal, so bindings let go of the bitmap before its
        // native resources are freed.
        Thumbnail = null;
        _thumbnailStamp = default;
        prior?.Dispose();
    }
}
