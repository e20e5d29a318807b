/*
 * Maps image names to raw files found under the configured search roots and answers lookups from
 * that map. Build walks every root recursively and keeps files whose extension is in the
 * configured set. It groups their full paths, case-insensitively, by file name without extension,
 * and the finished map is swapped in under a lock. Resolve reduces an image URL to a stem with
 * DeriveStem, while ResolveByStem takes a stem directly; both build the index on first use and
 * report MissingRaw, Ambiguous or Matched. RefreshAsync reruns the same build on a thread-pool thread.
 */
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Helpers;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

/// <summary>
/// Raw-image index. Walks the configured raw-search roots on first use,
/// builds a stem → absolute-path map, and serves O(1) lookups thereafter.
/// The resolver derives the stem from the image URL with WP's auto-
/// resize cosmetics (<c>-{W}x{H}</c> before the extension) stripped.
/// </summary>
/// <remarks>
/// <para>Thread-safe (lock around the dict swap on rebuild).</para>
/// </remarks>
public class RawImageResolver : IPrintRawIndex
{
    /// <summary>
    /// The pattern is anchored at the end of the extensionless name, so only one trailing size is
    /// removed: "photo-300x200-1024x768" becomes "photo-300x200", and "photo-300x200" becomes
    /// "photo".
    /// </summary>
    private static readonly Regex WpResizeSuffix
        = new(@"-\d+x\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    private readonly IPrintToolOptions                _options;
    private readonly ILogger<RawImageResolver>?       _logger;

    private readonly object                           _lock       = new();
    /// <summary>
    /// Each stem maps to every path that shares it, across roots, folders and extensions; Build
    /// replaces this map as a whole and never edits one already published.
    /// </summary>
    private          Dictionary<string, List<string>> _byStem     = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The flag is set only after a build completes, even one that found no usable roots, so an
    /// empty index is not rebuilt by EnsureBuilt and needs RefreshAsync.
    /// </summary>
    private          bool                              _isBuilt;

    /// <inheritdoc />
    public bool IsBuilt { get { lock (_lock) return _isBuilt; } }

    /// <inheritdoc />
    public int  Count   { get { lock (_lock) return _byStem.Count; } }

    /// <summary>Constructs the resolver.</summary>
    public RawImageResolver(
        IPrintToolOptions              options,
        ILogger<RawImageResolver>?     logger = null)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _logger  = logger;
    }

    /// <inheritdoc />
    public Task RefreshAsync(CancellationToken ct = default) => Task.Run(() => Build(ct), ct);

    /// <inheritdoc />
    public PrintRawMatchDto Resolve(string? thumbUrl)
    {
        // The first lookup builds the index synchronously, so that caller waits for the whole
        // directory walk.
        EnsureBuilt();

        if (string.IsNullOrWhiteSpace(thumbUrl))
        {
            return new PrintRawMatchDto { State = PrintRawMatchState.MissingThumb };
        }

        var stem = DeriveStem(thumbUrl);
        // A URL that yields no file name, such as one ending in a slash, is reported the same way
        // as a missing URL.
        if (stem is null)
        {
            return new PrintRawMatchDto { State = PrintRawMatchState.MissingThumb };
        }

        return LookupStem(stem);
    }

    /// <inheritdoc />
    public PrintRawMatchDto ResolveByStem(string? stem)
    {
        EnsureBuilt();
        if (string.IsNullOrWhiteSpace(stem))
        {
            return new PrintRawMatchDto { State = PrintRawMatchState.MissingThumb };
        }
        // Only surrounding whitespace is removed here; unlike Resolve, no resize suffix is
        // stripped, so the stem must match the raw file name as indexed.
        return LookupStem(stem.Trim());
    }

    private void EnsureBuilt()
    {
        if (IsBuilt) return;
        Build(CancellationToken.None);
    }

    private PrintRawMatchDto LookupStem(string stem)
    {
        List<string>? matches;
        lock (_lock)
        {
            // Only the dictionary read needs the lock, because the list it returns belongs to a
            // map that Build never changes after swapping it in.
            _byStem.TryGetValue(stem, out matches);
        }

        if (matches is null || matches.Count == 0)
        {
            return new PrintRawMatchDto { Stem = stem, State = PrintRawMatchState.MissingRaw };
        }

        // Two or more paths with the same stem, for example the same name in two roots or with two
        // raw extensions, are not resolved; all of them are returned as candidates.
        if (matches.Count > 1)
        {
            return new PrintRawMatchDto
            {
                Stem       = stem,
                State      = PrintRawMatchState.Ambiguous,
                Candidates = matches.ToList(),
            };
        }

        // A single match is returned as ResolvedPath and also as a one-element Candidates list;
        // ToList gives callers a copy rather than the index's own list.
        return new PrintRawMatchDto
        {
            Stem         = stem,
            State        = PrintRawMatchState.Matched,
            ResolvedPath = matches[0],
            Candidates   = matches.ToList(),
        };
    }

    /// <summary>
    /// Pure: <c>https://shop.example.com/path/PAP-AR-IP-GR-LH-KP_011.jpeg</c> →
    /// <c>PAP-AR-IP-GR-LH-KP_011</c>. Resize suffixes already encoded in the
    /// filename (e.g. <c>…-300x200.jpg</c>) are stripped so all sizes of the same
    /// source image land on the same stem.
    /// </summary>
    internal static string? DeriveStem(string? thumbUrl)
    {
        if (string.IsNullOrWhiteSpace(thumbUrl)) return null;

        string fileName;
        try
        {
            // For an absolute URL the file name comes from LocalPath, which drops any query and
            // fragment: ".../b-300x200.jpg?ver=2" gives "b-300x200.jpg". Relative or unparsable
            // input is treated as a plain path.
            var uri = Uri.TryCreate(thumbUrl, UriKind.Absolute, out var u)
                ? u
                : null;
            fileName = uri is null
                ? Path.GetFileName(thumbUrl)
                : Path.GetFileName(uri.LocalPath);
        }
        catch
        {
            // Any exception while parsing falls back to reading the file name from the raw string.
            fileName = Path.GetFileName(thumbUrl);
        }

        if (string.IsNullOrWhiteSpace(fileName)) return null;

        var nameNoExt = Path.GetFileNameWithoutExtension(fileName);
        if (string.IsNullOrEmpty(nameNoExt)) return null;

        nameNoExt = WpResizeSuffix.Replace(nameNoExt, string.Empty);
        return nameNoExt;
    }

    private void Build(CancellationToken ct)
    {
        var fresh = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        // A missing or empty extension list yields an empty set, which makes EnumerateRoot index
        // every file regardless of extension.
        var extensions = new HashSet<string>(
            (_options.RawExtensions ?? Array.Empty<string>())
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .Select(FileExtensionSet.Normalize),
            StringComparer.OrdinalIgnoreCase);

        // Blank and missing roots are skipped one at a time, so one bad entry does not stop the
        // others from being indexed.
        foreach (var root in _options.RawSearchRoots ?? Array.Empty<string>())
        {
            ct.ThrowIfCancellationRequested();
            if (string.IsNullOrWhiteSpace(root)) continue;
            if (!Directory.Exists(root))
            {
                _logger?.LogWarning("Raw root '{Root}' does not exist; skipping.", root);
                continue;
            }
            EnumerateRoot(root, extensions, fresh, ct);
        }

        // If Build throws before this swap, the previous map and IsBuilt stay as they were.
        lock (_lock)
        {
            _byStem = fresh;
            _isBuilt = true;
        }

        _logger?.LogInformation(
            "RawImageResolver built — {Count} unique stems indexed.", fresh.Count);
    }

    private void EnumerateRoot(string root, HashSet<string> extensions,
        Dictionary<string, List<string>> fresh, CancellationToken ct)
    {
        // An error partway through a tree is logged and ends that root only; paths already added
        // from it stay in the new map.
        try
        {
            // EnumerateFiles with "*" + SearchOption.AllDirectories walks the whole tree.
            // We then filter on the extension. This is cheaper than three
            // separate "*.jpg | *.jpeg | *.png" scans when the raw set is large.
            foreach (var path in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                ct.ThrowIfCancellationRequested();
                if (extensions.Count > 0)
                {
                    var ext = Path.GetExtension(path);
                    if (string.IsNullOrEmpty(ext) || !extensions.Contains(ext)) continue;
                }

                // Index keys are the plain file name without extension; the resize-suffix
                // stripping applies only to lookups that start from a URL.
                var stem = Path.GetFileNameWithoutExtension(path);
                if (string.IsNullOrEmpty(stem)) continue;

                if (!fresh.TryGetValue(stem, out var bucket))
                {
                    bucket = new List<string>();
                    fresh[stem] = bucket;
                }
                bucket.Add(path);
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger?.LogWarning(ex, "Failed to enumerate RAW root '{Root}'", root);
        }
    }
}
