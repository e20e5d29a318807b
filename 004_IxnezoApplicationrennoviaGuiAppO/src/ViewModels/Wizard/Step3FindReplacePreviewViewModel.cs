using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// One changed value in the preview; a mapping row can yield two entries, one for the stem and one
/// for the resolved path.
/// </summary>
public sealed class FindReplacePreviewRow
{
    /// <summary>
    /// One-based position of the row in the input list, e.g. the third row shows as 3.
    /// </summary>
    public int RowNumber { get; init; }
    public string Column { get; init; } = string.Empty;
    public string OldValue { get; init; } = string.Empty;
    public string NewValue { get; init; } = string.Empty;
}

public sealed class Step3FindReplacePreviewViewModel : BaseViewModel
{
    public ObservableCollection<FindReplacePreviewRow> Rows { get; } = new();
    public string HeaderSummary { get; private set; } = string.Empty;
    public bool HasPreviewChanges => Rows.Count > 0;
    public bool IsEmpty => Rows.Count == 0;
    public string EmptyMessage => Resources.Strings.Wizard_Step3_Preview_NoChanges;

    /// <summary>
    /// Compute a preview of what the find-replace transform would do to every
    /// mapping row's stem and/or resolved path. Rows are only added when the
    /// transform actually changes a value.
    /// </summary>
    public static Step3FindReplacePreviewViewModel Build(
        IList<MapRawRowViewModel> rows,
        FindReplaceEngine engine,
        FindReplacePlan plan,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction,
        bool inStem,
        bool inResolved)
    {
        var vm = new Step3FindReplacePreviewViewModel();
        // An empty or invalid plan yields no rows and a summary of zeros without calling the
        // engine.
        if (plan.IsEmpty || plan.IsInvalid)
        {
            vm.SetSummary(0, 0, 0);
            return vm;
        }

        int stemChanges = 0, resolvedChanges = 0;
        for (int i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            // Null or empty values are never passed to the engine and never count as changes.
            if (inStem && !string.IsNullOrEmpty(row.Stem))
            {
                var newStem = engine.Apply(row.Stem, plan, replacement, count, direction);
                // Ordinal string equality, so a replacement that only changes letter case still
                // counts as a change.
                if (newStem != row.Stem)
                {
                    vm.Rows.Add(new FindReplacePreviewRow
                    {
                        RowNumber = i + 1,
                        Column = Resources.Strings.Wizard_Step3_FindReplace_InStem,
                        OldValue = row.Stem,
                        NewValue = newStem
                    });
                    stemChanges++;
                }
            }
            if (inResolved && !string.IsNullOrEmpty(row.ResolvedPath))
            {
                var newPath = engine.Apply(row.ResolvedPath, plan, replacement, count, direction);
                if (newPath != row.ResolvedPath)
                {
                    vm.Rows.Add(new FindReplacePreviewRow
                    {
                        RowNumber = i + 1,
                        Column = Resources.Strings.Wizard_Step3_FindReplace_InResolved,
                        OldValue = row.ResolvedPath,
                        NewValue = newPath
                    });
                    resolvedChanges++;
                }
            }
        }

        // Total is the number of changed values, not rows: a row whose stem and path both change
        // counts twice, e.g. 2 stems and 3 paths give 5.
        vm.SetSummary(stemChanges + resolvedChanges, stemChanges, resolvedChanges);
        return vm;
    }

    private void SetSummary(int total, int stem, int resolved)
    {
        HeaderSummary = string.Format(
            Resources.Strings.Wizard_Step3_Preview_HeaderSummary_Format,
            total, stem, resolved);
        // HasPreviewChanges and IsEmpty are derived from Rows and are raised here because Build
        // fills Rows before calling this.
        OnPropertyChanged(nameof(HeaderSummary));
        OnPropertyChanged(nameof(HasPreviewChanges));
        OnPropertyChanged(nameof(IsEmpty));
    }
}
