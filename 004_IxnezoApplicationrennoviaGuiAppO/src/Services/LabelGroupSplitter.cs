using System;
using System.Collections.Generic;
using System.IO;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Splits label rows into one <see cref="LabelGroup"/> per output workbook and resolves each
/// group's destination from the destination template.
/// </summary>
public static class LabelGroupSplitter
{
    /// <summary>
    /// AllInOne gives one group; the category modes group through
    /// <paramref name="resolver"/> (one group when none is given). With a template every group gets
    /// its resolved relative path, with a -N suffix where two groups would share one file.
    /// </summary>
    public static IEnumerable<LabelGroup> Split(
        IReadOnlyList<LabelRowDto> rows,
        LabelGroupMode mode,
        string? template,
        LabelGroupResolver? resolver = null)
    {
        IReadOnlyList<LabelGroup> groups = mode == LabelGroupMode.AllInOne || resolver is null
            ? new[] { new LabelGroup(string.Empty, string.Empty, rows) }
            : resolver.Group(rows, mode);
        if (template is null) return groups;

        // One timestamp for the whole export, and one set of taken names per folder.
        DateTime stamp = DateTime.Now;
        var assignedByFolder = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        foreach (LabelGroup group in groups)
        {
            string relative = LabelDestinationTemplate.Resolve(template, group, stamp);
            string folder = Path.GetDirectoryName(relative) ?? string.Empty;
            if (!assignedByFolder.TryGetValue(folder, out var assigned))
                assignedByFolder[folder] = assigned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            group.DestinationFile = Path.Combine(folder, LabelDestinationTemplate.Disambiguate(Path.GetFileName(relative), assigned));
        }
        return groups;
    }
}
