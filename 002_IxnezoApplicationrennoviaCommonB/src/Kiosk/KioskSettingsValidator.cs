/*
 * Provides static checks for kiosk settings text. A confirm base URL gets a trailing slash and
 * must then parse as an absolute URI. An archive root must be a rooted path. Three folder or
 * category fields only need text that is not blank. None of the methods touches the file system or
 * stores anything.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk
{
    /// <summary>
    /// Pure form-level validators for the five kiosk Spinner fields.
    /// No Avalonia, no IAppSettingsService dependency, no persistence — so
    /// these low-level string predicates are trivially testable without
    /// standing up an IoC stack or writing a temp config file. Every
    /// method is deliberately side-effect free; any persistence side of
    /// the Spinner pattern is the VM's responsibility.
    /// </summary>
    public static class KioskSettingsValidator
    {
        /// <summary>
        /// Single-GUID shop confirm prefix (e.g. "&lt;uuid&gt;/"). Kiosk hits
        /// this via <c>GET &lt;prefix&gt;&lt;aggKey&gt;</c> to fetch the
        /// shipment's signed envelope, so it must be an absolute URI
        /// and non-empty. Returns false for empty/whitespace input
        /// or any shape <see cref="Uri.TryCreate(string?, UriKind, out Uri?)"/>
        /// rejects outright.
        /// </summary>
        public static bool TryParseConfirmBaseUrl(string value, out Uri parsed)
        {
            // The out value is cleared first, so the early return on blank input also leaves
            // parsed null.
            parsed = null;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return Uri.TryCreate(EnsureTrailingSlash(value), UriKind.Absolute, out parsed);
        }

        /// <summary>
        /// Append a trailing '/' so a misconfigured prefix like
        /// "&lt;deploy-uuid&gt;" doesn't glue onto the key to form
        /// "&lt;deploy-uuid&gt;&lt;key&gt;" on links / URLs. Idempotent
        /// — already-slashed values pass through untouched; null/empty
        /// input is returned unchanged.
        /// </summary>
        public static string EnsureTrailingSlash(string value)
        {
            // Null and "" come back unchanged, so null does not become "/". Text made only of
            // whitespace is not empty here and still gains a slash. TryParseConfirmBaseUrl screens
            // that case out before calling.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // At most one slash is added: "a" becomes "a/", while "a/" and "a//" are returned as
            // given.
            return value.EndsWith('/') ? value : value + "/";
        }

        /// <summary>
        /// True when <paramref name="value"/> parses as a rooted absolute path.
        /// Intentionally no <see cref="Directory.CreateDirectory(string)"/> probe
        /// — kiosk processes may not have write access at config-edit time,
        /// and we don't want to tempt a field edit that silently creates a
        /// top-level directory on a read-only filesystem. Distinct from
        /// <c>IFileService.CheckFilePath</c>, which <c>CleanUpService</c>
        /// uses — that one wraps in try/catch, logs counters, and probes
        /// for existence.
        /// </summary>
        public static bool IsArchiveRootValid(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // The only test is Path.IsPathRooted, so the folder does not need to exist. An
            // ArgumentException from that call becomes false instead of reaching the caller.
            try
            {
                return Path.IsPathRooted(value);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when <paramref name="value"/> is non-null and non-whitespace.
        /// Retained as a named predicate so the VM's Save gate reads each
        /// field through the same call-shape and a future tightening (e.g.
        /// canonical path-with-media-root prefix) lands in one place.
        /// </summary>
        public static bool IsScannerFolderConfigured(string value)
        {
            // Blank means null, empty or whitespace only. No trimming happens, so "   " fails
            // while " x " passes.
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>Mirror of <see cref="IsScannerFolderConfigured"/> for the drained input folder.</summary>
        public static bool IsInputFolderConfigured(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>Mirror of <see cref="IsScannerFolderConfigured"/> for the configured media parent category Id.</summary>
        public static bool IsMediaCategoryConfigured(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
