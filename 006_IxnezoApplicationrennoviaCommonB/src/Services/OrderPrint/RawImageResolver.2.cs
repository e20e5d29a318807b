using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

/// <summary>
/// Default <see cref="IPrintRawIndex"/> implementation. Enumerates the configured local roots
/// once, caches the stem→paths map, and offers a manual <see cref="RefreshAsync"/> hook for
/// operators who drop new RAWs in after process startup.
/// </summary>
/// <remarks>
/// Thread-safety: the cached dictionary is published atomically (single reference assignment);
/// readers always observe either the prior or the new complete map, never a partial state.
/// </remarks>
public class RawImageResolver : IPrintRawIndex
{
    /// <summary>
    /// Matches a trailing "-&lt;width&gt;x&lt;height&gt;" on a stem, e.g. "-150x150" or
    /// "-1024x768", and only at the end of the name.
    /// </summary>
    private static readonly Regex WpResizeSuffix = new(@"-\d+x\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    private readonly object _lock = new();
    private readonly IPrintToolOptions _options;
    private readonly ILogger<RawImageResolver> _logger;

    /// <summary>
    /// Lookups ignore case, so stems that differ only in case fall into the same bucket and come
    /// back as Ambiguous.
    /// </summary>
    private Dictionary<string, List<string>> _byStem = new(StringComparer.OrdinalIgnoreCase);
    private bool _isBuilt;

    public bool IsBuilt
    {
        get { lock (_lock) return _isBuilt; }
    }

    public int Count
    {
        get { lock (_lock) return _byStem.Count; }
    }

    public RawImageResolver(IPrintToolOptions options, ILogger<RawImageResolver> logger = null)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _logger = logger;
    }

    public Task RefreshAsync(CancellationToken ct = default)
    {
        // Building is synchronous filesystem work. The wrapper exists so callers can offload
        // it to a background task and keep an async-shaped contract.
        return Task.Run(() => Build(ct), ct);
    }

    public PrintRawMatchDto Resolve(string thumbUrl)
    {
        EnsureBuilt();

        if (string.IsNullOrWhiteSpace(thumbUrl))
        {
            return new PrintRawMatchDto { State = PrintRawMatchState.InvalidInput };
        }

        var stem = DeriveStem(thumbUrl);
        if (stem is null)
        {
            return new PrintRawMatchDto { State = PrintRawMatchState.InvalidInput };
        }

        return LookupStem(stem);
    }

    public PrintRawMatchDto ResolveByStem(string stem)
    {
        EnsureBuilt();

        if (string.IsNullOrWhiteSpace(stem))
        {
            return new PrintRawMatchDto { State = PrintRawMatchState.InvalidInput };
        }

        return LookupStem(stem.Trim());
    }

    private void EnsureBuilt()
    {
        // The check and the build are not atomic, so two first callers may both build; the later
        // swap just replaces the earlier map.
        if (!IsBuilt) Build(CancellationToken.None);
    }

    private PrintRawMatchDto LookupStem(string stem)
    {
        List<string> candidates;
        lock (_lock)
        {
            // The lock guards only the reference read. The bucket list is never changed after the
            // swap, so reading it outside the lock is fine.
            _byStem.TryGetValue(stem, out candidates);
        }

        if (candidates is null || candidates.Count == 0)
        {
            return new PrintRawMatchDto { Stem = stem, State = PrintRawMatchState.NotFound };
        }

        if (candidates.Count > 1)
        {
            return new PrintRawMatchDto
            {
                Stem = stem,
                State = PrintRawMatchState.Ambiguous,
                Candidates = candidates.ToList(),
            };
        }

        return new PrintRawMatchDto
        {
            Stem = stem,
            State = PrintRawMatchState.Found,
            ResolvedPath = candidates[0],
            Candidates = candidates.ToList(),
        };
    }

    /// <summary>
    /// Pull the filename stem off a thumbnail URL. Handles WP's <c>-150x150</c> resize
    /// suffix ("IMG_1001-150x150.jpg" → "IMG_1001").
    /// </summary>
    internal static string DeriveStem(string thumbUrl)
    {
        if (string.IsNullOrWhiteSpace(thumbUrl)) return null;

        string filename;
        try
        {
            // Strip query string + fragment, then take the last path segment.
            var uri = Uri.TryCreate(thumbUrl, UriKind.Absolute, out var parsed)
                ? parsed.LocalPath
                : thumbUrl;
            filename = Path.GetFileName(uri);
        }
        catch
        {
            filename = Path.GetFileName(thumbUrl);
        }

        if (string.IsNullOrWhiteSpace(filename)) return null;

        var name = Path.GetFileNameWithoutExtension(filename);
        // A file name like ".jpg" has an empty name without its extension and counts as invalid
        // input.
        if (string.IsNullOrEmpty(name)) return null;

        // Strip WP auto-generated thumbnail suffix (-WxH) if present.
        name = WpResizeSuffix.Replace(name, string.Empty);
        return name;
    }

    private void Build(CancellationToken ct)
    {
        var fresh = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        // An empty extension set means every file under a root is indexed, whatever its extension.
        var extensions = (_options.RawExtensions ?? Array.Empty<string>())
            .Where(e => !string.IsNullOrWhiteSpace(e))
            .Select(NormaliseExtension)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        foreach (var root in _options.RawSearchRoots ?? Array.Empty<string>())
        {
            // Cancellation throws before the swap, so the previous map stays in place.
            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(root)) continue;
            if (!Directory.Exists(root))
            {
                _logger?.LogWarning("Raw root '{Root}' does not exist; skipping.", root);
                continue;
            }

            // A single bad root only logs a warning in EnumerateRoot; files it already indexed
            // before the failure stay in the new map.
            EnumerateRoot(root, extensions, fresh, ct);
        }

        lock (_lock)
        {
            // Single-reference swap — readers see a fully-built map or the prior one.
            _byStem = fresh;
            _isBuilt = true;
        }

        _logger?.LogInformation("RawImageResolver built — {Count} unique stems indexed.", fresh.Count);
    }

    private void EnumerateRoot(string root, HashSet<string> extensions, Dictionary<string, List<string>> fresh, CancellationToken ct)
    {
        try
        {
            foreach (var path in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                ct.ThrowIfCancellationRequested();

                if (extensions.Count > 0)
                {
                    var ext = Path.GetExtension(path);
                    // The extension check ignores case, so ".CR2" matches a configured "cr2".
                    if (string.IsNullOrEmpty(ext) || !extensions.Contains(ext)) continue;
                }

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

    private static string NormaliseExtension(string ext)
    {
        if (string.IsNullOrWhiteSpace(ext)) return string.Empty;
        // "cr2" and ".CR2" both become ".cr2".
        return ext.StartsWith('.') ? ext.ToLowerInvariant() : "." + ext.ToLowerInvariant();
    }
}
