/*
 * Keeps a bounded set of encoded thumbnails and hands out a newly decoded Bitmap on every lookup.
 * GetOrLoad reads the file's full path, last write time and length. It returns a hit, or encodes
 * through the injected or default encoder and stores the bytes. Once the count passes the limit,
 * it evicts the least recently used fifth of the entries. Because the key changes with mtime and
 * length, an edited file simply misses, and the old entry lingers until eviction or Invalidate.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using Avalonia.Media.Imaging;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Thumbnail LRU keyed on <c>(fullPath, mtime, length)</c> so external rescans or edits
/// invalidate cleanly without an explicit clear. The cache holds the encoded thumbnail bytes;
/// every lookup decodes a fresh Avalonia <see cref="Bitmap"/> from them, so an evicted entry
/// never invalidates a bitmap the UI still shows.
/// </summary>
public sealed class KioskImageCache : IDisposable
{
    public int Count => _cache.Count;

    private readonly ConcurrentDictionary<string, CacheEntry> _cache = new();
    private readonly object _evictionLock = new();
    private readonly int _maxCacheEntries;
    private readonly int _thumbnailWidth;
    /// <summary>
    /// Maps a file path to thumbnail bytes, or null on failure; defaults to EncodeThumbnail.
    /// </summary>
    private readonly Func<string, byte[]?> _encoder;
    private bool _disposed;

    public KioskImageCache(
        int maxEntries = 200,
        int thumbnailWidth = 240,
        Func<string, byte[]?>? thumbnailEncoder = null)
    {
        _maxCacheEntries = maxEntries;
        _thumbnailWidth = thumbnailWidth;
        _encoder = thumbnailEncoder ?? EncodeThumbnail;
    }

    /// <summary>
    /// Returns a decoded <see cref="Bitmap"/> for <paramref name="filePath"/>, encoding
    /// and caching the thumbnail on a miss. Null when the file doesn't exist or can't be decoded (corrupt
    /// jpeg etc.) — the caller renders a placeholder.
    /// </summary>
    public Bitmap? GetOrLoad(string filePath)
    {
        if (_disposed || string.IsNullOrWhiteSpace(filePath))
        {
            return null;
        }

        FileInfo fi;
        try
        {
            fi = new FileInfo(filePath);
            if (!fi.Exists)
            {
                return null;
            }
        }
        catch (Exception)
        {
            return null;
        }

        // Example key: C:\Kiosk\A.JPG with last write ticks 100 and length 2048 becomes
        // c:\kiosk\a.jpg|100|2048. Lowercasing makes paths that differ only in case share an
        // entry.
        string key = BuildKey(fi.FullName, fi.LastWriteTimeUtc, fi.Length);

        if (_cache.TryGetValue(key, out var hit))
        {
            hit.LastAccess = DateTime.UtcNow;
            // The caller gets its own Bitmap built from the stored bytes; the cache never disposes
            // bitmaps it has returned.
            return Decode(hit.Encoded);
        }

        byte[]? encoded = _encoder(filePath);
        // Failures are not cached, so the next lookup tries to encode again.
        if (encoded is null)
        {
            return null;
        }

        _cache[key] = new CacheEntry { Encoded = encoded, LastAccess = DateTime.UtcNow, Size = encoded.Length };

        // Checked after inserting, so with 200 allowed, the 201st entry triggers eviction.
        if (_cache.Count > _maxCacheEntries)
        {
            EvictOldEntries();
        }

        return Decode(encoded);
    }

    /// <summary>
    /// Drop entries for <paramref name="filePath"/> regardless of mtime/length. The cache key
    /// includes the path, so stale entries don't leak across renames, but this keeps memory tidy.
    /// </summary>
    public void Invalidate(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return;
        }

        string prefix;
        try
        {
            prefix = KeyPrefix(Path.GetFullPath(filePath));
        }
        catch (Exception)
        {
            return;
        }

        // The prefix ends with |, so invalidating a.jpg does not remove entries for a.jpg.bak. The
        // key list is copied before anything is removed.
        foreach (var key in _cache.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
        {
            if (_cache.TryRemove(key, out var entry))
            {
                entry.Dispose();
            }
        }
    }

    public void Clear()
    {
        lock (_evictionLock)
        {
            foreach (CacheEntry entry in _cache.Values)
            {
                entry.Dispose();
            }

            _cache.Clear();
        }
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        Clear();
    }

    private static string KeyPrefix(string fullPath) => fullPath.ToLowerInvariant() + "|";

    private static string BuildKey(string fullPath, DateTime lastWriteUtc, long length) =>
        $"{KeyPrefix(fullPath)}{lastWriteUtc.Ticks.ToString(CultureInfo.InvariantCulture)}|{length.ToString(CultureInfo.InvariantCulture)}";

    private byte[]? EncodeThumbnail(string filePath)
    {
        try
        {
            using var src = File.OpenRead(filePath);
            // DecodeToWidth scales to the configured width (240 by default) while keeping the
            // aspect ratio, so only thumbnail-sized bytes are stored.
            using var full = Bitmap.DecodeToWidth(src, _thumbnailWidth, BitmapInterpolationMode.MediumQuality);
            using var ms = new MemoryStream();
            full.Save(ms);
            return ms.ToArray();
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static Bitmap? Decode(byte[] encoded)
    {
        try
        {
            using var ms = new MemoryStream(encoded, writable: false);
            return new Bitmap(ms);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private void EvictOldEntries()
    {
        lock (_evictionLock)
        {
            // Rechecked under the lock because another thread may already have evicted.
            if (_cache.Count <= _maxCacheEntries)
            {
                return;
            }

            // Removes a fifth of the entries, at least one, oldest access first; e.g. 201 entries
            // with a limit of 200 drop 40, leaving 161.
            int evict = Math.Max(1, _cache.Count / 5);
            var toRemove = _cache.OrderBy(kvp => kvp.Value.LastAccess).Take(evict).Select(kvp => kvp.Key).ToList();
            foreach (var key in toRemove)
            {
                if (_cache.TryRemove(key, out var entry))
                {
                    entry.Dispose();
                }
            }
        }
    }

    private sealed class CacheEntry : IDisposable
    {
        public byte[] Encoded { get; init; } = Array.Empty<byte>();
        public DateTime LastAccess { get; set; }
        public long Size { get; set; }
        public void Dispose()
        {
            // Only the encoded byte buffer is held; nothing to free locally.
        }
    }
}
