/*
 * Reports the result of looking up a print file by its file-name stem: a match state, the resolved
 * path and the name of every candidate found. Candidates starts as an empty array rather than
 * null, so Count can be read without a null check. Stem and ResolvedPath have no initializer and
 * stay null until set. A maintainer should read ResolvedPath together with State and the candidate
 * count.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// Outcome of a printraw probe for one WP attachment. Surfaces the
    /// distinct failure modes the UI needs to communicate: local lock down,
    /// missing file, ambiguous match, or available for pull. When the state
    /// is <see cref="PrintRawMatchState.Ambiguous"/> the UI can show a picker
    /// offering each candidate file name.
    /// </summary>
    public class PrintRawMatchDto : IDto
    {
        /// <summary>WP sent-filename stem that was probed, without extension.</summary>
        public string? Stem { get; set; }

        public PrintRawMatchState State { get; set; }

        /// <summary>
        /// Absolute resolved path when State is <see cref="PrintRawMatchState.Ready"/>;
        /// and the chosen candidate when State is <see cref="PrintRawMatchState.Ambiguous"/>.
        /// </summary>
        public string? ResolvedPath { get; set; }

        /// <summary>
        /// File-name (no path) of every candidate the lookup matched on
        /// <c>stem</c>. Count &gt; 1 triggers the disambiguation picker.
        /// </summary>
        public IReadOnlyList<string> Candidates { get; set; } = Array.Empty<string>();
    }
}
