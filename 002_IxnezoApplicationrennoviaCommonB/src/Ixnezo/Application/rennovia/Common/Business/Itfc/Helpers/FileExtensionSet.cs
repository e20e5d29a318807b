/*
 * Builds an extension set from configured text and tests file paths against it. Build runs each
 * entry through Normalize and keeps the non-empty results in a case-insensitive set. Matches then
 * looks up the path's own extension in that set.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Helpers
{
    /// <summary>
    /// Case-insensitive whitelist constructed once from a settings list
    /// (e.g. ".mp4,.mov") and queried per scanned file. Keeping normalization
    /// here — rather than inlining ToLower+StartsWith loops in the service —
    /// makes the behavior directly testable and keeps the hot loop tight.
    /// </summary>
    public static class FileExtensionSet
    {
        /// <summary>
        /// Normalize the entries of a settings list such as ".ext1,.ext2" into a
        /// lowercase dot-prefixed set. Empty entries are ignored; entries
        /// missing a leading dot get one.
        /// </summary>
        public static HashSet<string> Build(IEnumerable<string> extensions)
        {
            // Null input counts as an empty list. For example, [" MP4", ".mov", ""] gives {".mp4",
            // ".mov"}.
            return new HashSet<string>(
                (extensions ?? Array.Empty<string>())
                    .Select(Normalize)
                    .Where(e => e.Length > 0),
                StringComparer.OrdinalIgnoreCase);
        }

        public static string Normalize(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return string.Empty;
            }

            // "Mp4 " becomes ".mp4", and ".PNG" becomes ".png".
            var trimmed = extension.Trim().ToLowerInvariant();
            return trimmed.StartsWith('.') ? trimmed : "." + trimmed;
        }

        /// <summary>
        /// True if <paramref name="path"/>'s extension is in the set.
        /// An empty set means "match everything".
        /// </summary>
        public static bool Matches(ICollection<string> normalizedExtensions, string path)
        {
            // A null or empty set accepts any path, even a null one, because this check runs
            // before the path is looked at.
            if (normalizedExtensions is null || normalizedExtensions.Count == 0)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            // Path.GetExtension returns only the last extension, so "a.tar.gz" is tested as ".gz",
            // and a name with no extension fails. Case handling comes from the collection's own
            // Contains. The set from Build ignores case, so "clip.MOV" matches ".mov".
            var ext = Path.GetExtension(path);
            return !string.IsNullOrEmpty(ext) && normalizedExtensions.Contains(ext);
        }
    }
}
