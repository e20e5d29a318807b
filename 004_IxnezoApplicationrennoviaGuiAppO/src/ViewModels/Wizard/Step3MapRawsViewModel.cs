/*
 * Loads one row per selected Step 2 item, matches it to a RAW file, lets the operator correct the
 * matches, and hands the rows back to the shared WizardState. OnEnterAsync reloads the search
 * roots, builds the index if it has not been built yet, and rebuilds the rows only when Step 2's
 * selection differs from _loadedItemIds. Every change to a row's stem goes through
 * OnRowPropertyChanged, which looks the stem up again. Each bulk or manual change first pushes a
 * snapshot onto _undo, so Undo can restore the touched rows. Search-root edits are saved to the
 * settings at once, because the index reads its roots from there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// "Step 3 — Map RAWs" wizard page.
///
/// One row per item chosen in Step 2. The live items of each order come from the shop and give the
/// quantities (<see cref="WizardState.LiveItemsByLocalId"/>); each row's stem (the SKU, else the
/// product name) is resolved to a RAW file through <see cref="IPrintRawIndex"/>. The operator can
/// edit the search roots and rebuild the index, rewrite stems or paths with find/replace, edit a
/// stem or pick a file by hand, and undo each of these. Leaving the step writes the rows to
/// <see cref="WizardState.MapRawRows"/>.
/// </summary>
public class Step3MapRawsViewModel : BaseViewModel, IWizardStep
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly WizardState _state;
    /// <summary>
    /// Shop client, used here only to read each order's live items in FetchLiveItemsAsync.
    /// </summary>
    private readonly IShopSyncClient _shop;
    /// <summary>
    /// Stem-to-RAW lookup, built on entry if needed and rebuilt by RefreshIndexAsync.
    /// </summary>
    private readonly IPrintRawIndex _rawIndex;
    /// <summary>
    /// Supplies the search roots shown on entry and is written to file by PersistSearchRoots.
    /// </summary>
    private readonly OrderPrintToolOption _option;
    private readonly ILogger<Step3MapRawsViewModel>? _logger;
    /// <summary>
    /// The same engine instance is handed to the preview, so the Test window computes replacements
    /// the same way ApplyFindReplace does.
    /// </summary>
    private readonly FindReplaceEngine _engine = new();
    /// <summary>Per item id: the stem derived from the item and its variant code.</summary>
    private readonly Dictionary<long, (string Stem, string Variant)> _itemInfo = new();
    /// <summary>
    /// Newest entry on top. LoadRowsAsync clears it, because its entries hold references to the row
    /// objects it removes.
    /// </summary>
    private readonly Stack<UndoEntry> _undo = new();
    /// <summary>Item ids the rows were built from; rows and their edits are kept while these match Step 2's choice.</summary>
    private List<long> _loadedItemIds = new();

    /// <summary>Values of the touched rows before one operation.</summary>
    private sealed record UndoEntry(
        string Label,
        List<(MapRawRowViewModel Row, string Stem, string Path, PrintRawMatchState State)> Rows);

    /// <summary>
    /// Every dependency except the logger is required and checked for null. The index refresh and
    /// the row refresh are disabled while IsIndexing is true.
    /// </summary>
    public Step3MapRawsViewModel(
        IServiceScopeFactory scopeFactory,
        WizardState state,
        IShopSyncClient shop,
        IPrintRawIndex rawIndex,
        OrderPrintToolOption option,
        ILogger<Step3MapRawsViewModel>? logger = null)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _state = state ?? throw new ArgumentNullException(nameof(state));
        _shop = shop ?? throw new ArgumentNullException(nameof(shop));
        _rawIndex = rawIndex ?? throw new ArgumentNullException(nameof(rawIndex));
        _option = option ?? throw new ArgumentNullException(nameof(option));
        _logger = logger;

        AddSearchRootCommand = new AsyncRelayCommand(AddSearchRootAsync);
        EditSearchRootCommand = new AsyncRelayCommand<RawSearchRootRow>(EditSearchRootAsync);
        RemoveSearchRootCommand = new RelayCommand<RawSearchRootRow>(row =>
        {
            // A save happens only when the row was actually in the list, so a null or stale
            // parameter writes nothing.
            if (row != null && SearchRoots.Remove(row)) PersistSearchRoots();
        });
        // The IsIndexing setter re-raises CanExecute for this command and the next, so neither a
        // second rebuild nor a row reload can start during a rebuild.
        RefreshIndexCommand = new AsyncRelayCommand(RefreshIndexAsync, () => !IsIndexing);
        RefreshRowsCommand = new AsyncRelayCommand(LoadRowsAsync, () => !IsIndexing);
        ApplyFindReplaceCommand = new RelayCommand(ApplyFindReplace);
        ValidateCommand = new RelayCommand(Validate);
        RegenerateStemCommand = new RelayCommand(RegenerateStems);
        // Enabled only while the undo stack is non-empty; RaiseUndoChanged refreshes this state
        // after each push or pop.
        UndoCommand = new RelayCommand(Undo, () => CanUndo);
        PickManualFileCommand = new AsyncRelayCommand<MapRawRowViewModel>(PickManualFileAsync);
    }

    public string Title => Strings.Wizard_Step3_Title;
    public bool CanGoBack => true;
    /// <summary>
    /// Leaving is blocked during an index rebuild, which keeps OnLeaveAsync from copying rows while
    /// a rebuild is running.
    /// </summary>
    public bool CanGoNext => !IsIndexing;

    public ObservableCollection<RawSearchRootRow> SearchRoots { get; } = new();
    public ObservableCollection<MapRawRowViewModel> Rows { get; } = new();

    private bool _isIndexing;
    public bool IsIndexing
    {
        get => _isIndexing;
        private set
        {
            // Only a real change re-raises CanGoNext and the two refresh commands' CanExecute.
            if (SetProperty(ref _isIndexing, value))
            {
                OnPropertyChanged(nameof(CanGoNext));
                (RefreshIndexCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (RefreshRowsCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    private double _indexProgress;
    public double IndexProgress
    {
        get => _indexProgress;
        private set => SetProperty(ref _indexProgress, value);
    }

    private string _indexStatus = string.Empty;
    public string IndexStatus
    {
        get => _indexStatus;
        private set => SetProperty(ref _indexStatus, value);
    }

    private string _findText = string.Empty;
    public string FindText
    {
        get => _findText;
        // A null from the binding becomes empty, so CompilePlan always receives a string.
        set => SetProperty(ref _findText, value ?? string.Empty);
    }

    private string _replaceText = string.Empty;
    public string ReplaceText
    {
        get => _replaceText;
        // A null from the binding becomes empty, so the engine's Apply always receives a
        // replacement string.
        set => SetProperty(ref _replaceText, value ?? string.Empty);
    }

    private bool _findReplaceInStem = true;
    public bool FindReplaceInStem
    {
        get => _findReplaceInStem;
        set => SetProperty(ref _findReplaceInStem, value);
    }

    private bool _findReplaceInResolved;
    public bool FindReplaceInResolved
    {
        get => _findReplaceInResolved;
        set => SetProperty(ref _findReplaceInResolved, value);
    }

    /// <summary>
    /// One flag backs each radio pair, so unchecking one button of a pair checks the other.
    /// </summary>
    private bool _firstOnly;
    /// <summary>
    /// Both properties read the one _firstOnly flag. Setting FindReplaceAll to false has the same
    /// effect as setting FindReplaceFirstOnly to true.
    /// </summary>
    public bool FindReplaceAll { get => !_firstOnly; set => SetFirstOnly(!value); }
    public bool FindReplaceFirstOnly { get => _firstOnly; set => SetFirstOnly(value); }

    private bool _rightToLeft;
    /// <summary>
    /// Same single-flag scheme as the match-count pair, backed by _rightToLeft.
    /// </summary>
    public bool FindReplaceLeftToRight { get => !_rightToLeft; set => SetRightToLeft(!value); }
    public bool FindReplaceRightToLeft { get => _rightToLeft; set => SetRightToLeft(value); }

    private void SetFirstOnly(bool value)
    {
        // An unchanged value raises nothing. A bound button writing back the value it already
        // shows therefore causes no further notifications.
        if (_firstOnly == value) return;
        _firstOnly = value;
        OnPropertyChanged(nameof(FindReplaceAll));
        OnPropertyChanged(nameof(FindReplaceFirstOnly));
        // The edge option only has meaning in first-only mode, so its enabled state and its label
        // follow this flag.
        OnPropertyChanged(nameof(FindReplaceAtEdgeEnabled));
        OnPropertyChanged(nameof(FindReplaceAtEdgeLabel));
    }

    private void SetRightToLeft(bool value)
    {
        if (_rightToLeft == value) return;
        _rightToLeft = value;
        OnPropertyChanged(nameof(FindReplaceLeftToRight));
        OnPropertyChanged(nameof(FindReplaceRightToLeft));
        // Only the label depends on direction: in first-only mode it names the start or the end.
        OnPropertyChanged(nameof(FindReplaceAtEdgeLabel));
    }

    private bool _findReplaceAtEdge;
    /// <summary>Anchors a first-only match to the start (left to right) or the end (right to left).</summary>
    public bool FindReplaceAtEdge
    {
        get => _findReplaceAtEdge;
        set => SetProperty(ref _findReplaceAtEdge, value);
    }

    public bool FindReplaceAtEdgeEnabled => _firstOnly;

    /// <summary>
    /// Shows the generic label when all matches are replaced. In first-only mode it shows End for
    /// right to left and Start for left to right, matching what Anchor compiles.
    /// </summary>
    public string FindReplaceAtEdgeLabel => !_firstOnly
        ? Strings.Wizard_Step3_FindReplace_AtEdge_Generic
        : _rightToLeft ? Strings.Wizard_Step3_FindReplace_AtEdge_End : Strings.Wizard_Step3_FindReplace_AtEdge_Start;

    private bool _findReplaceUsePatterns;
    public bool FindReplaceUsePatterns
    {
        get => _findReplaceUsePatterns;
        set => SetProperty(ref _findReplaceUsePatterns, value);
    }

    private string _findReplaceStatus = string.Empty;
    public string FindReplaceStatus
    {
        get => _findReplaceStatus;
        private set
        {
            // HasFindReplaceStatus is raised only when the status text actually changes.
            if (SetProperty(ref _findReplaceStatus, value)) OnPropertyChanged(nameof(HasFindReplaceStatus));
        }
    }
    public bool HasFindReplaceStatus => !string.IsNullOrEmpty(_findReplaceStatus);

    public bool CanUndo => _undo.Count > 0;
    /// <summary>
    /// Names the label of the top entry, which is the one Undo would restore next.
    /// </summary>
    public string UndoTooltip => _undo.Count == 0
        ? string.Empty
        : string.Format(Strings.Wizard_Step3_Undo_Tooltip_Format, _undo.Peek().Label);

    private string _statusText = string.Empty;
    public string StatusText
    {
        get => _statusText;
        private set => SetProperty(ref _statusText, value);
    }

    public ICommand AddSearchRootCommand { get; }
    public ICommand EditSearchRootCommand { get; }
    public ICommand RemoveSearchRootCommand { get; }
    public ICommand RefreshIndexCommand { get; }
    public ICommand RefreshRowsCommand { get; }
    public ICommand ApplyFindReplaceCommand { get; }
    public ICommand ValidateCommand { get; }
    /// <summary>Parameter: the grid's selected rows; with none selected every row is regenerated.</summary>
    public ICommand RegenerateStemCommand { get; }
    public ICommand UndoCommand { get; }
    /// <summary>Parameter: the double-clicked <see cref="MapRawRowViewModel"/>.</summary>
    public ICommand PickManualFileCommand { get; }

    /// <summary>
    /// The root list is rebuilt from the option on every entry, so it shows whatever the settings
    /// currently hold.
    /// </summary>
    public async Task OnEnterAsync()
    {
        SearchRoots.Clear();
        foreach (var root in _option.RawSearchRoots)
        {
            SearchRoots.Add(new RawSearchRootRow(root));
        }

        // The first lookup would otherwise build the index on the UI thread.
        if (!_rawIndex.IsBuilt)
        {
            await _rawIndex.RefreshAsync();
        }

        // Coming back from Step 4 with the same items keeps the rows and their edits.
        if (!_loadedItemIds.SequenceEqual(_state.SelectedItemIds))
        {
            await LoadRowsAsync();
        }
    }

    /// <summary>
    /// Replaces the state's rows with a copy of each grid row, taking the variant code from
    /// _itemInfo or an empty string. It never refuses to leave.
    /// </summary>
    public Task<bool> OnLeaveAsync()
    {
        _state.MapRawRows.Clear();
        _state.MapRawRows.AddRange(Rows.Select(r => new WizardMapRow
        {
            ItemId = r.ItemId,
            OrderId = r.OrderId,
            OrderNumber = r.OrderNumber,
            ProductName = r.ProductName,
            Stem = r.Stem,
            ResolvedPath = r.ResolvedPath,
            State = r.State,
            Variant = _itemInfo.TryGetValue(r.ItemId, out var info) ? info.Variant : string.Empty,
        }));
        return Task.FromResult(true);
    }

    /// <summary>
    /// Preview of the current find/replace for the Test window; null (with the error in
    /// <see cref="FindReplaceStatus"/>) when there is nothing to find or the pattern is invalid.
    /// </summary>
    public Step3FindReplacePreviewViewModel? BuildPreview()
    {
        // CompilePlan sets FindReplaceStatus and returns null for an invalid or empty plan. The
        // preview is therefore only built from a usable plan, with the same options Apply uses.
        var plan = CompilePlan();
        return plan is null
            ? null
            : Step3FindReplacePreviewViewModel.Build(
                Rows, _engine, plan, ReplaceText, MatchCount, Direction, FindReplaceInStem, FindReplaceInResolved);
    }

    /// <summary>Called when a grid cell enters edit mode, so a hand-edited stem can be undone.</summary>
    public void CaptureManualEditSnapshot() => PushUndo(Strings.Wizard_Step3_Undo_ManualEdit, Rows);

    /// <summary>
    /// Detaches the old rows before clearing them, so their later Stem changes no longer reach
    /// OnRowPropertyChanged.
    /// </summary>
    private async Task LoadRowsAsync()
    {
        foreach (var row in Rows)
        {
            row.PropertyChanged -= OnRowPropertyChanged;
        }
        Rows.Clear();
        _itemInfo.Clear();
        _undo.Clear();
        RaiseUndoChanged();
        // Cleared here and refilled below only for items whose live counterpart is found.
        _state.LiveItemsByLocalId.Clear();
        // Stores a copy of the selection; OnEnterAsync compares it in order to decide whether to
        // reload.
        _loadedItemIds = _state.SelectedItemIds.ToList();
        StatusText = Strings.Wizard_Step3_Resolve_Fetching;

        using var scope = _scopeFactory.CreateScope();
        var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
        var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();

        // Items that Get cannot find are dropped. Items without an order id fall into group 0,
        // which has no order and therefore no live items.
        var byOrder = _loadedItemIds
            .Select(id => itemRepo.Get(id))
            .Where(i => i is not null)
            .GroupBy(i => i.OrderId ?? 0)
            .ToList();

        var done = 0;
        foreach (var group in byOrder)
        {
            // Progress per order, e.g. "2 of 5" while the second of five orders is fetched.
            StatusText = string.Format(Strings.Wizard_Step3_Resolve_FetchingPerOrder_Format, ++done, byOrder.Count);
            var order = group.Key > 0 ? orderRepo.Get(group.Key) : null;
            // One shop call per order. A missing shop id or a failed call yields an empty list,
            // and the order's rows still load with quantity 1.
            var live = await FetchLiveItemsAsync(TryExtractWpId(order?.ExtRef));

            foreach (var item in group)
            {
                // Live items are paired by the shop id both sides carry in their ExtRef.
                var liveItem = live.FirstOrDefault(l => l.WpId == TryExtractWpId(item.ExtRef));
                if (liveItem is not null)
                {
                    _state.LiveItemsByLocalId[item.Id] = liveItem;
                }

                // An empty or whitespace SKU falls back to the item name, e.g. SKU " " with name
                // "Poster" gives the stem "Poster".
                var stem = string.IsNullOrWhiteSpace(item.SKU) ? item.Name : item.SKU;
                // Keeps the stem as first derived, so RegenerateStems can restore it after edits,
                // and the item's Code as the variant that OnLeaveAsync copies.
                _itemInfo[item.Id] = (stem, item.Code);
                // The quantity is at least 1: with no live item, or with a live quantity of 0 or
                // less, the row gets 1.
                var row = new MapRawRowViewModel
                {
                    ItemId = item.Id,
                    OrderId = group.Key,
                    OrderNumber = order?.OrderNumber ?? string.Empty,
                    ProductName = item.Name,
                    Format = item.Format ?? string.Empty,
                    Stem = stem,
                    Quantity = Math.Max(1, liveItem?.Quantity ?? 1),
                };
                // The row is resolved before the handler is attached, so the initial lookup does
                // not also rebuild the status text for each row.
                Resolve(row);
                row.PropertyChanged += OnRowPropertyChanged;
                Rows.Add(row);
            }
        }

        // The summary is computed once, after every order has been processed.
        UpdateStatusText();
    }

    /// <summary>
    /// The shop's current items of one order; empty for an order without a shop id or when the
    /// shop cannot be reached.
    /// </summary>
    private async Task<List<OrderItemSyncDto>> FetchLiveItemsAsync(long orderWpId)
    {
        // Orders without a positive shop id skip the network call.
        if (orderWpId <= 0) return new List<OrderItemSyncDto>();
        try
        {
            var result = await _shop.OrderItems.GetAsync(orderWpId, (string?)null);
            // On failure, only the first error message is logged, and the order is treated as
            // having no live items.
            if (result.IsSuccess) return result.Values.ToList();
            _logger?.LogWarning("Live items of order {WpId}: {Message}", orderWpId, result.Errors.FirstOrDefault()?.Message);
        }
        catch (Exception ex)
        {
            // Any exception is logged and swallowed, so an unreachable shop never aborts loading
            // the rows.
            _logger?.LogWarning(ex, "Live items of order {WpId} could not be read", orderWpId);
        }
        return new List<OrderItemSyncDto>();
    }

    private void Resolve(MapRawRowViewModel row)
    {
        // A match without a path leaves the path empty; the state (Matched, MissingRaw, Ambiguous)
        // comes from the index.
        var match = _rawIndex.ResolveByStem(row.Stem);
        row.ResolvedPath = match.ResolvedPath ?? string.Empty;
        row.State = match.State;
    }

    private void OnRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A changed stem (edited by hand, replaced, regenerated or undone) is looked up again.
        if (e.PropertyName == nameof(MapRawRowViewModel.Stem) && sender is MapRawRowViewModel row)
        {
            Resolve(row);
            UpdateStatusText();
        }
    }

    private void UpdateStatusText()
    {
        // Counts each state, e.g. 7 matched, 2 missing and 1 ambiguous out of 10 rows. Rows in any
        // other state appear only in the total.
        StatusText = string.Format(
            Strings.Wizard_Step3_StateSummary_Format,
            Rows.Count(r => r.State == PrintRawMatchState.Matched),
            Rows.Count(r => r.State == PrintRawMatchState.MissingRaw),
            Rows.Count(r => r.State == PrintRawMatchState.Ambiguous),
            Rows.Count);
    }

    /// <summary>
    /// A path set by hand or by find/replace stays matched while its file exists; every other row
    /// is looked up again by its stem.
    /// </summary>
    private void Validate()
    {
        foreach (var row in Rows)
        {
            // A path whose file exists is kept and marked matched, even when it differs from what
            // the stem would resolve to.
            if (!string.IsNullOrEmpty(row.ResolvedPath) && File.Exists(row.ResolvedPath))
                row.State = PrintRawMatchState.Matched;
            else
                Resolve(row);
        }
        UpdateStatusText();
    }

    private FindReplaceMatchCount MatchCount => _firstOnly ? FindReplaceMatchCount.First : FindReplaceMatchCount.All;
    private FindReplaceDirection Direction => _rightToLeft ? FindReplaceDirection.RightToLeft : FindReplaceDirection.LeftToRight;
    /// <summary>
    /// The anchor applies only when the edge box is checked and first-only mode is on. For example,
    /// first-only with right to left and the edge box checked gives End; all-matches mode always
    /// gives None.
    /// </summary>
    private FindReplaceAnchor Anchor => !(_findReplaceAtEdge && _firstOnly)
        ? FindReplaceAnchor.None
        : _rightToLeft ? FindReplaceAnchor.End : FindReplaceAnchor.Start;

    private FindReplacePlan? CompilePlan()
    {
        var plan = _engine.Compile(FindText, FindReplaceUsePatterns, Anchor);
        if (plan.IsInvalid)
        {
            FindReplaceStatus = string.Format(Strings.Wizard_Step3_FindReplace_PatternError_Format, plan.ErrorMessage);
            return null;
        }
        FindReplaceStatus = string.Empty;
        // A plan flagged empty returns null with the status cleared, so nothing is applied and no
        // error is shown.
        return plan.IsEmpty ? null : plan;
    }

    private void ApplyFindReplace()
    {
        var plan = CompilePlan();
        if (plan is null) return;

        // Snapshots every row before anything changes; the snapshot is popped again below if no
        // value changed.
        PushUndo(Strings.Wizard_Step3_Undo_FindReplace, Rows);
        int stems = 0, paths = 0;
        foreach (var row in Rows)
        {
            if (FindReplaceInStem && !string.IsNullOrEmpty(row.Stem))
            {
                // Setting Stem fires OnRowPropertyChanged, which looks the stem up and may replace
                // ResolvedPath. With both targets on, the path replacement below therefore works
                // on the newly resolved path.
                var stem = _engine.Apply(row.Stem, plan, ReplaceText, MatchCount, Direction);
                if (stem != row.Stem)
                {
                    row.Stem = stem;
                    stems++;
                }
            }
            if (FindReplaceInResolved && !string.IsNullOrEmpty(row.ResolvedPath))
            {
                var path = _engine.Apply(row.ResolvedPath, plan, ReplaceText, MatchCount, Direction);
                if (path != row.ResolvedPath)
                {
                    row.ResolvedPath = path;
                    // An edited path is not looked up in the index; its state depends only on
                    // whether the file exists.
                    row.State = File.Exists(path) ? PrintRawMatchState.Matched : PrintRawMatchState.MissingRaw;
                    paths++;
                }
            }
        }

        // Nothing changed, so there is nothing to undo.
        if (stems + paths == 0)
        {
            _undo.Pop();
            RaiseUndoChanged();
        }
        // Reports the total and its split, e.g. 5 changes made of 3 stems and 2 paths.
        FindReplaceStatus = string.Format(Strings.Wizard_Step3_Preview_HeaderSummary_Format, stems + paths, stems, paths);
        UpdateStatusText();
    }

    private void RegenerateStems(object? selectedItems)
    {
        // The grid passes its selected rows as an IList. With no selection, or a parameter that is
        // not a list, every row is used.
        var rows = (selectedItems as IList)?.OfType<MapRawRowViewModel>().ToList() is { Count: > 0 } picked
            ? picked
            : Rows.ToList();
        PushUndo(Strings.Wizard_Step3_Undo_RegenerateStem, rows);
        foreach (var row in rows)
        {
            // Rows without recorded info keep their current stem. Resolve runs for every row,
            // whether or not its stem changed.
            if (_itemInfo.TryGetValue(row.ItemId, out var info)) row.Stem = info.Stem;
            Resolve(row);
        }
        // Reports the number of rows processed, not the number whose stem actually changed.
        FindReplaceStatus = string.Format(Strings.Wizard_Step3_RegenerateStem_Result_Format, rows.Count);
        UpdateStatusText();
    }

    private void PushUndo(string label, IEnumerable<MapRawRowViewModel> rows)
    {
        // Stores each row by reference together with its stem, path and state at this moment.
        _undo.Push(new UndoEntry(label, rows.Select(r => (r, r.Stem, r.ResolvedPath, r.State)).ToList()));
        RaiseUndoChanged();
    }

    private void Undo()
    {
        if (_undo.Count == 0) return;
        // Restores only the top entry; older entries remain for further undos.
        foreach (var (row, stem, path, state) in _undo.Pop().Rows)
        {
            // Setting the stem looks it up again; the saved path and state then win.
            row.Stem = stem;
            row.ResolvedPath = path;
            row.State = state;
        }
        RaiseUndoChanged();
        UpdateStatusText();
    }

    private void RaiseUndoChanged()
    {
        OnPropertyChanged(nameof(CanUndo));
        OnPropertyChanged(nameof(UndoTooltip));
        (UndoCommand as RelayCommand)?.RaiseCanExecuteChanged();
    }

    private async Task RefreshIndexAsync()
    {
        PersistSearchRoots();
        IsIndexing = true;
        // Progress jumps from 0 straight to 100, because RefreshAsync is awaited as a whole.
        IndexProgress = 0;
        IndexStatus = Strings.Wizard_Step3_RefreshIndex;
        try
        {
            await _rawIndex.RefreshAsync();
            IndexProgress = 100;
            IndexStatus = string.Format(Strings.Wizard_Step3_Resolve_FetchedCount_Format, _rawIndex.Count);
            // Re-checks every row against the rebuilt index; rows whose path points to an existing
            // file keep it.
            Validate();
        }
        catch (Exception ex)
        {
            // The failure message is shown as the index status. The finally block always clears
            // IsIndexing, which re-enables Next and both refreshes.
            IndexStatus = ex.Message;
            _logger?.LogWarning(ex, "RAW index rebuild failed");
        }
        finally
        {
            IsIndexing = false;
        }
    }

    /// <summary>The index reads its roots from the settings, so every edit is saved there.</summary>
    private void PersistSearchRoots()
    {
        // Trims each root, drops blank ones and removes exact duplicates, e.g. "D:\raw " and
        // "D:\raw" are saved as one entry "D:\raw".
        _option.Settings.Print.RawSearchRoots = SearchRoots
            .Select(r => r.Path.Trim())
            .Where(p => p.Length > 0)
            .Distinct()
            .ToList();
        // Writes the settings file on every root edit.
        _option.SaveToFile();
    }

    private async Task AddSearchRootAsync()
    {
        var path = await PickFolderAsync(null);
        // A cancelled picker returns null or blank, and nothing is added.
        if (string.IsNullOrWhiteSpace(path)) return;
        SearchRoots.Add(new RawSearchRootRow(path));
        PersistSearchRoots();
    }

    private async Task EditSearchRootAsync(RawSearchRootRow row)
    {
        if (row is null) return;
        // The picker opens at the root's current path.
        var path = await PickFolderAsync(row.Path);
        if (string.IsNullOrWhiteSpace(path)) return;
        row.Path = path;
        PersistSearchRoots();
    }

    /// <summary>
    /// Yields null when no IFolderPicker is available, which callers handle like a cancel.
    /// </summary>
    private static Task<string?> PickFolderAsync(string? startPath) =>
        App.GetService<IFolderPicker>()?.PickAsync(Strings.Wizard_Step3_SearchRoots, startPath)
        ?? Task.FromResult<string?>(null);

    private async Task PickManualFileAsync(MapRawRowViewModel row)
    {
        // The file picker needs the desktop main window. Without it, or without a row, nothing
        // happens.
        var owner = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (row is null || owner?.StorageProvider is null) return;

        var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = Strings.Wizard_Step3_ManualPickTitle,
            AllowMultiple = false,
        });
        // Only a file with a local path is accepted; a cancel or a non-local item leaves the row
        // unchanged.
        var path = files.FirstOrDefault()?.TryGetLocalPath();
        if (string.IsNullOrEmpty(path)) return;

        // The undo entry is pushed only after a file was chosen, so a cancelled dialog adds
        // nothing to the stack.
        PushUndo(Strings.Wizard_Step3_Undo_ManualPick, new[] { row });
        row.ResolvedPath = path;
        // The picked file is marked matched without any index lookup.
        row.State = PrintRawMatchState.Matched;
        UpdateStatusText();
    }

    private static long TryExtractWpId(string? extRef)
    {
        // The shop id is the number after the last '|': "order_item|123" gives 123; anything else 0.
        if (string.IsNullOrEmpty(extRef)) return 0;
        var i = extRef.LastIndexOf('|');
        // No '|' or a trailing '|' gives 0, and "order_item|abc" fails to parse and also gives 0.
        if (i < 0 || i == extRef.Length - 1) return 0;
        return long.TryParse(extRef.AsSpan(i + 1), out var wp) ? wp : 0;
    }
}
