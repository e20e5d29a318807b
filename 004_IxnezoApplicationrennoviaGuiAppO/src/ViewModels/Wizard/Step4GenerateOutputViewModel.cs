using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// Staging plików wykonuje <see cref="IBatchStagingService"/> w
    /// Business.Services.OrderPrint — ta VM to most GUI ↔ serwis.
    /// </summary>
    public partial class Step4GenerateOutputViewModel : BaseViewModel, IWizardStep
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly WizardState _state;
        private readonly OrderPrintToolOption _option;
        private readonly IBatchStagingService _stager;
        private readonly ILabelExportService _labelExport;
        private readonly IPrintStatusSyncService _statusSync;
        private readonly IShopSyncClient _shop;
        private readonly IFolderPicker _folderPicker;
        private readonly ILogger<Step4GenerateOutputViewModel> _logger;
        private string _destinationPreview = string.Empty;
        private string _statusMessage = string.Empty;
        private CancellationTokenSource? _cts;
        private bool _isRunning;
        private int _done;
        private int _total;

        private BatchPhase _phase = BatchPhase.Idle;
        private int _stagedCount;
        private int _alreadyStaged;
        private int _hashMismatch;
        private int _failedCount;
        private bool _rowsReadyToAdvance;

        public Step4GenerateOutputViewModel(
            IServiceScopeFactory scopeFactory,
            WizardState state,
            OrderPrintToolOption option,
            IBatchStagingService stager,
            ILabelExportService labelExport,
            IPrintStatusSyncService statusSync,
            IShopSyncClient shop,
            IFolderPicker? folderPicker = null,
            ILogger<Step4GenerateOutputViewModel>? logger = null)
        {
            _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
            _state = state ?? throw new ArgumentNullException(nameof(state));
            _option = option ?? throw new ArgumentNullException(nameof(option));
            _stager = stager ?? throw new ArgumentNullException(nameof(stager));
            _labelExport = labelExport ?? throw new ArgumentNullException(nameof(labelExport));
            _statusSync = statusSync ?? throw new ArgumentNullException(nameof(statusSync));
            _shop = shop ?? throw new ArgumentNullException(nameof(shop));
            // The picker may be absent. BrowseOutputRootAsync checks for null and returns. The
            // logger may also be null, so it is always called with ?.
            _folderPicker = folderPicker!;
            _logger = logger!;

            StageCommand = new AsyncRelayCommand(StageAsync, () => !IsRunning);
            ExportLabelsCommand = new AsyncRelayCommand(ExportLabelsAsync, () => !IsRunning);
            RecalculatePathsCommand = new RelayCommand(RebuildPlannedDestinations);
            BrowseOutputRootCommand = new AsyncRelayCommand(BrowseOutputRootAsync, () => !IsRunning);
            CancelStageCommand = new RelayCommand(() => _cts?.Cancel(), () => IsRunning);

            // Subscribe to staging progress events.
            _stager.Progress += OnStagerProgress;

            // Load aggregation chips from settings.
            LoadAggregationsFromSettings();
            Aggregations.CollectionChanged += OnAggregationsCollectionChanged;
            // Chips loaded above were added before CollectionChanged was hooked, so they are
            // subscribed here by hand to avoid a missed or double subscription.
            foreach (var chip in Aggregations)
            {
                chip.PropertyChanged += OnChipPropertyChanged;
            }
        }

        private void LoadAggregationsFromSettings()
        {
            Aggregations.Clear();
            foreach (var seg in _option.AggregationSegments)
            {
                Aggregations.Add(new AggregationChipViewModel(seg.Key, seg.Enabled));
            }
        }

        private void OnAggregationsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems is not null)
            {
                foreach (var nv in e.NewItems)
                {
                    if (nv is AggregationChipViewModel chip)
                    {
                        chip.PropertyChanged += OnChipPropertyChanged;
                    }
                }
            }
            if (e.OldItems is not null)
            {
                foreach (var ov in e.OldItems)
                {
                    if (ov is AggregationChipViewModel chip)
                    {
                        chip.PropertyChanged -= OnChipPropertyChanged;
                    }
                }
            }
            // Adding or removing chips changes the path layout, so it persists and rebuilds just
            // as a toggle does.
            PersistAggregations();
            RebuildPlannedDestinations();
        }

        private void OnChipPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AggregationChipViewModel.IsEnabled))
            {
                PersistAggregations();
                RebuildPlannedDestinations();
            }
        }

        public void PersistAggregations()
        {
            var dest = _option.AggregationSegments;
            // Replaces the stored list in chip order on every change, so setting order follows the
            // chip collection. Each toggle writes the settings file.
            dest.Clear();
            foreach (var chip in Aggregations)
            {
                dest.Add(new AggregationSegmentSetting { Key = chip.Key, Enabled = chip.IsEnabled });
            }
            _option.SaveToFile();
        }

        /// <summary>
        /// Recompute <see cref="StagedRowViewModel.DestinationPath"/> for every
        /// row in the grid AND the global <see cref="DestinationPreview"/>
        /// based on the currently-enabled aggregation chips. Called on every
        /// chip toggle and after the output root changes. Safe to call before
        /// <see cref="StageAsync"/>.
        /// </summary>
        public void RebuildPlannedDestinations()
        {
            var enabled = GetEnabledSegmentsForBuilder();

            // ItemId → request row, wymagany do reconstruct ProductCategoryName
            // / Variant na potrzeby BatchDestinationBuilder.
            var request = BuildRequest();
            // ToDictionary throws on duplicate LocalItemId. This holds only if MapRawRows yields
            // each item id at most once among the matched rows.
            var reqByItemId = request.Rows.ToDictionary(r => r.LocalItemId, r => r);

            var outputRoot = _option.OutputRootPath;

            // Bez output root nic nie da się policzyć — czyścimy DestinationPath
            // i Preview.
            if (string.IsNullOrWhiteSpace(outputRoot))
            {
                foreach (var row in Rows)
                {
                    row.DestinationPath = string.Empty;
                }
                DestinationPreview = string.Empty;
                return;
            }

            using var scope = _scopeFactory.CreateScope();
            var prodTreeRepo = scope.ServiceProvider.GetRequiredService<IProductTreeRepository>();
            var catRepo = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();
            var builder = new BatchDestinationBuilder(
                _option.DigitalPhotoCategoryNames,
                prodTreeRepo,
                catRepo,
                _option.DigitalDataFormatNames);

            foreach (var row in Rows)
            {
                // Grid rows whose item is no longer in the request keep their old DestinationPath.
                if (!reqByItemId.TryGetValue(row.ItemId, out var reqRow))
                {
                    continue;
                }
                try
                {
                    row.DestinationPath = builder.Build(outputRoot, reqRow, row.Ordinal, enabled);
                }
                catch (Exception ex)
                {
                    row.DestinationPath = string.Empty;
                    _logger?.LogWarning(ex, "RebuildPlannedDestinations skipped row {Id}", row.ItemId);
                }
            }

            // The preview shows the first row's path. The format fallback applies only when the
            // grid is empty; a row with an empty path gives an empty preview.
            DestinationPreview = Rows.FirstOrDefault()?.DestinationPath
                ?? string.Format(Strings.Wizard_Step4_Aggregations_PreviewEmpty, outputRoot);
        }

        private IReadOnlyList<AggregationSegment>? GetEnabledSegmentsForBuilder()
        {
            var list = Aggregations.Where(c => c.IsEnabled).Select(c => new AggregationSegment(c.Key)).ToList();
            // An empty selection becomes null, so the builder and stager receive "no segments" as
            // null rather than an empty list.
            return list.Count == 0 ? null : list;
        }

        public string Title => Strings.Wizard_Step4_Title;
        public bool CanGoBack => true;

        public string OutputRootPath => _option.OutputRootPath;

        public string DestinationPreview
        {
            get => _destinationPreview;
            private set => SetProperty(ref _destinationPreview, value);
        }
        public bool IsRunning
        {
            get => _isRunning;
            internal set
            {
                if (SetProperty(ref _isRunning, value))
                {
                    OnPropertyChanged(nameof(CanGoNext));
                    (StageCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                    (ExportLabelsCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                    (BrowseOutputRootCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                    (CancelStageCommand as RelayCommand)?.RaiseCanExecuteChanged();
                }
            }
        }
        public int Done
        {
            get => _done;
            internal set
            {
                SetProperty(ref _done, value);
                OnPropertyChanged(nameof(ProgressPercent));
                OnPropertyChanged(nameof(ProgressSummary));
            }
        }
        public int Total
        {
            get => _total;
            internal set
            {
                SetProperty(ref _total, value);
                OnPropertyChanged(nameof(ProgressPercent));
                OnPropertyChanged(nameof(ProgressSummary));
            }
        }
        /// <summary>
        /// Rounds to the nearest percent, so 1 of 3 gives 33 and 2 of 3 gives 67. A Total of 0
        /// gives 0 instead of dividing by zero.
        /// </summary>
        public int ProgressPercent => Total == 0 ? 0 : (int)Math.Round(100.0 * Done / Total);

        public BatchPhase Phase
        {
            get => _phase;
            internal set
            {
                if (SetProperty(ref _phase, value))
                {
                    OnPropertyChanged(nameof(ProgressSummary));
                }
            }
        }

        public string ProgressSummary => _phase switch
        {
            BatchPhase.Copying => string.Format(Strings.Wizard_Step4_Progress_Copying_Format, Done, Total),
            BatchPhase.BumpingOrders => string.Format(Strings.Wizard_Step4_Progress_BumpingOrders_Format, Done, Total),
            _ => string.Empty,
        };

        /// <summary>Prepare VM for a new phase (Copying / BumpingOrders). Resets Done and Total.</summary>
        internal void EnterPhase(BatchPhase phase, int total)
        {
            // Sets the fields directly and raises each notification once, rather than going
            // through the setters, which would raise ProgressSummary several times.
            _phase = phase;
            _total = total;
            _done = 0;
            OnPropertyChanged(nameof(Phase));
            OnPropertyChanged(nameof(Total));
            OnPropertyChanged(nameof(Done));
            OnPropertyChanged(nameof(ProgressPercent));
            OnPropertyChanged(nameof(ProgressSummary));
        }

        public int StagedCount { get => _stagedCount; private set { SetProperty(ref _stagedCount, value); OnPropertyChanged(nameof(CountersSummary)); } }
        public int AlreadyStagedCount { get => _alreadyStaged; private set { SetProperty(ref _alreadyStaged, value); OnPropertyChanged(nameof(CountersSummary)); } }
        public int HashMismatchCount { get => _hashMismatch; private set { SetProperty(ref _hashMismatch, value); OnPropertyChanged(nameof(CountersSummary)); } }
        public int FailedCount { get => _failedCount; private set { SetProperty(ref _failedCount, value); OnPropertyChanged(nameof(CountersSummary)); } }

        public string CountersSummary => string.Format(
            Strings.Wizard_Step4_Counters_Format,
            StagedCount,
            AlreadyStagedCount,
            HashMismatchCount,
            FailedCount);

        public string StatusMessage
        {
            get => _statusMessage;
            private set => SetProperty(ref _statusMessage, value);
        }

        /// <summary>
        /// Next requires no run in progress and a clean outcome, either from a clean stage or from
        /// having nothing to stage.
        /// </summary>
        public bool CanGoNext => !_isRunning && _rowsReadyToAdvance;

        public ICommand StageCommand { get; }
        public ICommand ExportLabelsCommand { get; }
        /// <summary>Re-derives every row's <see cref="StagedRowViewModel.DestinationPath"/> from the current chip selection.</summary>
        public ICommand RecalculatePathsCommand { get; }
        public ICommand BrowseOutputRootCommand { get; }

        /// <summary>
        /// Cooperative cancellation for an in-flight <see cref="StageAsync"/>. Enabled
        /// only while <see cref="IsRunning"/>.
        /// </summary>
        public ICommand CancelStageCommand { get; }

        public int MatchedItemCount { get; private set; }

        /// <summary>Wide-table grid source — one VM per copy of a photo (Qty=2 ⇒ two rows, ordinal 1 and 2).</summary>
        public ObservableCollection<StagedRowViewModel> Rows { get; } = new();

        /// <summary>Aggregation chips. Initialized from <see cref="OrderPrintToolOption.AggregationSegments"/>.</summary>
        public ObservableCollection<AggregationChipViewModel> Aggregations { get; } = new();

        public Task OnEnterAsync()
        {
            Rows.Clear();
            Done = 0;
            Total = 0;
            StagedCount = AlreadyStagedCount = HashMismatchCount = FailedCount = 0;
            StatusMessage = string.Empty;
            // Next stays disabled until a clean stage run, or until an empty match set, re-enables
            // it.
            _rowsReadyToAdvance = false;
            OnPropertyChanged(nameof(CanGoNext));

            var built = BuildRequest();
            MatchedItemCount = built.Rows.Count;
            OnPropertyChanged(nameof(MatchedItemCount));

            // With nothing matched there is nothing to stage, so the operator may move on straight
            // away.
            if (MatchedItemCount == 0)
            {
                _rowsReadyToAdvance = true;
                OnPropertyChanged(nameof(CanGoNext));
                return Task.CompletedTask;
            }

            // Seed grid rows from the request — one row per planned copy
            // (Qty=2 ⇒ two rows with Ordinal 1 and 2). Destination is computed
            // with the active chip selection so the operator sees the same path
            // that will be staged. If no output root yet, leave empty (operator
            // will see the row populate once they pick one).
            SeedRowsFromRequest(built);
            DestinationPreview = Rows.FirstOrDefault()?.DestinationPath
                ?? string.Format(Strings.Wizard_Step4_Aggregations_PreviewEmpty, _option.OutputRootPath);

            StatusMessage = Strings.Wizard_Step4_StagePrompt;

            // No automatic StageAsync — operator triggers Stage manually after
            // confirming the wizard config. This prevents accidental side
            // effects (Shop-side restatus) every time the wizard enters its
            // last step.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Populates <see cref="Rows"/> with one <see cref="StagedRowViewModel"/>
        /// per planned copy, with <see cref="StagedRowViewModel.Ordinal"/>
        /// 1..Quantity. Source is reported by file-stem (not full path).
        /// </summary>
        private void SeedRowsFromRequest(BatchStageRequestDto request)
        {
            var enabledSegments = GetEnabledSegmentsForBuilder();

            var outputRoot = _option.OutputRootPath;
            var canBuildDestination = !string.IsNullOrWhiteSpace(outputRoot);

            using var scope = _scopeFactory.CreateScope();
            var prodTreeRepo = scope.ServiceProvider.GetRequiredService<IProductTreeRepository>();
            var catRepo = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();
            var builder = new BatchDestinationBuilder(
                _option.DigitalPhotoCategoryNames,
                prodTreeRepo,
                catRepo,
                _option.DigitalDataFormatNames);

            foreach (var rr in request.Rows)
            {
                // One row per copy. A quantity of 3 gives ordinals 1, 2 and 3, and a quantity of 0
                // or less still gives one row.
                var qty = Math.Max(1, rr.Quantity);
                for (var ord = 1; ord <= qty; ord++)
                {
                    var dest = string.Empty;
                    if (canBuildDestination)
                    {
                        try
                        {
                            dest = builder.Build(outputRoot, rr, ord, enabledSegments);
                        }
                        catch (Exception ex)
                        {
                            _logger?.LogDebug(ex, "Seed destination failed for {Id}", rr.LocalItemId);
                        }
                    }
                    Rows.Add(new StagedRowViewModel
                    {
                        ItemId = rr.LocalItemId,
                        OrderNumber = rr.OrderNumber,
                        SourceStem = System.IO.Path.GetFileNameWithoutExtension(rr.SourceRawPath),
                        Ordinal = ord,
                        DestinationPath = dest,
                    });
                }
            }
            // Total starts as the planned copy count. Later stager progress events overwrite it.
            Total = Rows.Count;
        }

        public Task<bool> OnLeaveAsync() => Task.FromResult(true);

        private async Task StageAsync()
        {
            var request = BuildRequest();
            if (request.Rows.Count == 0)
            {
                StatusMessage = Strings.Wizard_Step4_NothingToStage;
                return;
            }

            // Clears the grid before staging. RunStageAsync then reseeds it from this exact
            // request rather than the one built on entry.
            Rows.Clear();
            Done = 0;
            StagedCount = AlreadyStagedCount = HashMismatchCount = FailedCount = 0;

            await RunStageAsync(request);
        }

        private async Task ExportLabelsAsync()
        {
            var rows = BuildLabelRowsFromCurrent();
            if (rows.Count == 0)
            {
                StatusMessage = Strings.Wizard_Step4_NothingToLabel;
                return;
            }
            StatusMessage = Strings.Wizard_Step4_ExportingLabels;
            var result = await _labelExport.ExportAsync(rows);
            if (result.IsSuccess && result.Value is { } report)
            {
                StatusMessage = string.Format(
                    Strings.Wizard_Step5_LabelExport_Success_Format,
                    report.LabelCount,
                    report.PageCount,
                    report.OutputPath);
                // Kept in the wizard state only on success, so a failed export leaves the previous
                // report in place.
                _state.LastLabelExport = report;
            }
            else
            {
                // Only the first error is shown.
                var error = result.Errors.FirstOrDefault()?.Message ?? "unknown error";
                StatusMessage = string.Format(Strings.Wizard_Step5_LabelExport_Error_Format, error);
            }
        }

        /// <summary>
        /// Open the folder picker and update <see cref="OrderPrintToolOption.OutputRootPath"/>
        /// to the operator's choice. No-op when no picker is wired or the
        /// operator cancels.
        /// </summary>
        public async Task BrowseOutputRootAsync()
        {
            if (_folderPicker is null)
            {
                return;
            }
            var picked = await _folderPicker.PickAsync(Strings.Wizard_Step4_PickOutputRoot, _option.OutputRootPath);
            if (string.IsNullOrWhiteSpace(picked))
            {
                return;
            }
            // The comparison ignores case, so picking the same folder with different casing is not
            // saved and does not trigger a rebuild.
            if (string.Equals(picked, _option.OutputRootPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var oldValue = _option.OutputRootPath;
            // Writes through Settings.Print while reading via OutputRootPath, and persists it at
            // once so the choice survives a restart.
            _option.Settings.Print.OutputRootPath = picked;
            _option.SaveToFile();
            OnPropertyChanged(nameof(OutputRootPath));
            RebuildPlannedDestinations();
            StatusMessage = string.Format(Strings.Wizard_Step4_OutputRoot_Changed_Format, string.IsNullOrEmpty(oldValue) ? "(none)" : oldValue, picked);
        }

        private BatchStageRequestDto BuildRequest()
        {
            var rawRows = _state.MapRawRows;
            // Aggregations is null when no chip is enabled (see GetEnabledSegmentsForBuilder), not
            // an empty list.
            var request = new BatchStageRequestDto { Aggregations = GetEnabledSegmentsForBuilder() };

            if (rawRows.Count == 0)
            {
                return request;
            }

            using var scope = _scopeFactory.CreateScope();
            var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
            var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();
            var catRepo = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();

            foreach (var rm in rawRows)
            {
                // Only matched rows with a resolved file path are staged. A row also needs a live
                // item entry (for its quantity) and a local item record, otherwise it is skipped.
                if (rm.State != PrintRawMatchState.Matched || string.IsNullOrEmpty(rm.ResolvedPath)) continue;
                if (!_state.LiveItemsByLocalId.TryGetValue(rm.ItemId, out var live)) continue;

                var item = itemRepo.Get(rm.ItemId);
                if (item is null) continue;

                var order = item.OrderId.HasValue ? orderRepo.Get(item.OrderId.Value) : null;
                var catName = string.Empty;
                if (item.ProductCategoryId is long cid)
                {
                    var cat = catRepo.Get(cid);
                    if (cat is not null) catName = cat.Name;
                }

                request.Rows.Add(new BatchStageRequestRowDto
                {
                    LocalItemId = item.Id,
                    OrderNumber = order?.OrderNumber ?? string.Empty,
                    InvoiceEmail = order?.InvoiceEmail,
                    ProductCategoryName = catName,
                    ProductCategoryId = item.ProductCategoryId,
                    Variant = rm.Variant,
                    SourceRawPath = rm.ResolvedPath,
                    Quantity = Math.Max(1, live.Quantity),
                });
            }

            return request;
        }

        private List<LabelRowDto> BuildLabelRowsFromCurrent()
            => WizardLabelRowBuilder.Build(_state, _scopeFactory);

        private async Task RunStageAsync(BatchStageRequestDto request)
        {
            IsRunning = true;
            Phase = BatchPhase.Copying;
            Done = 0;
            try
            {
                // Rows is empty only after StageAsync clears it, so the grid is reseeded from the
                // same request that is staged. ApplyReport's positional pairing depends on this.
                if (Rows.Count == 0)
                {
                    SeedRowsFromRequest(request);
                }

                // Cancels and disposes any earlier source before replacing it, so a stale token
                // cannot cancel this run. The same token is passed to the order bump, so Cancel
                // also stops that phase.
                _cts?.Cancel();
                _cts?.Dispose();
                _cts = new CancellationTokenSource();
                var result = await _stager.StageAsync(request, _cts.Token);

                if (result.IsSuccess && result.Value is { } rpt)
                {
                    ApplyReport(rpt);
                    _state.StageReport = rpt;

                    // Enqueue InPrint status writes for every staged item.
                    EnqueueInPrintWrites(request, rpt);

                    // Bump parent orders to InPrinting.
                    var (ordersBumped, syncedEnqueued, syncFailed) =
                        await BumpAffectedOrdersToInPrintingAsync(rpt, _cts.Token);

                    // Advancing needs a fully clean run. One failure or hash mismatch keeps Next
                    // disabled, even though the status writes and order bumps above have already
                    // run.
                    _rowsReadyToAdvance = rpt.FailedCount == 0 && rpt.HashMismatchCount == 0;
                    OnPropertyChanged(nameof(CanGoNext));
                    StatusMessage = syncFailed != 0
                        ? string.Format(Strings.Wizard_Step4_BumpDone_Format,
                            rpt.StagedCount, rpt.AlreadyStagedCount,
                            ordersBumped, syncFailed)
                        : string.Format(Strings.Wizard_Step4_DoneFormat, rpt.StagedCount, rpt.AlreadyStagedCount);
                }
                else
                {
                    var error = result.Errors.FirstOrDefault()?.Message ?? "unknown error";
                    StatusMessage = string.Format(Strings.Wizard_Step4_Error_Format, error);
                    _logger?.LogWarning("Stage failed: {Message}", error);
                }
            }
            catch (OperationCanceledException)
            {
                // Done and Total reflect the last progress event posted to the UI thread. Posts
                // still queued at cancel time can leave them behind the real count.
                StatusMessage = string.Format(Strings.Wizard_Step4_Cancelled_Format, Done, Total);
                _logger?.LogInformation("Stage/bump cancelled by operator at {Done} of {Total}.", Done, Total);
            }
            finally
            {
                // Always runs, including on cancel or exception, so the commands are re-enabled.
                // The IsRunning setter also raises CanGoNext.
                Phase = BatchPhase.Idle;
                IsRunning = false; // CanGoNext recomputed via setter
            }
        }

        private void ApplyReport(BatchStageReportDto rpt)
        {
            StagedCount = rpt.StagedCount;
            AlreadyStagedCount = rpt.AlreadyStagedCount;
            HashMismatchCount = rpt.HashMismatchCount;
            FailedCount = rpt.FailedCount;

            var i = 0;
            foreach (var dto in rpt.Items)
            {
                // Pairs report items with grid rows by position, not by item id. This is only
                // correct if the stager reports items in the same order and multiplicity as the
                // seeded rows (one per copy, ordinals 1..Quantity). Surplus report items are
                // dropped, and surplus rows keep their previous state.
                if (i >= Rows.Count) break;
                var row = Rows[i++];
                row.DestinationPath = dto.DestinationPath;
                row.State = dto.State;
                row.ErrorMessage = dto.ErrorMessage;
            }
        }

        private void OnStagerProgress(object? sender, BatchStageProgressEventArgs e)
        {
            // Marshal onto the Avalonia UI thread for property mutation —
            // Done / Total drive ProgressBar and the XAML counter text.
            Dispatcher.UIThread.Post(() =>
            {
                Done = e.Done;
                Total = e.Total;
            });
        }

        /// <summary>
        /// After a successful stage run, enqueues an InPrint write-queue entry
        /// for every Staged or AlreadyStaged item that participated in the
        /// run. Drops silently for items or orders without a WP id.
        /// </summary>
        private void EnqueueInPrintWrites(BatchStageRequestDto request, BatchStageReportDto report)
        {
            // With an empty report, no scope or repositories are created.
            if (report.Items.Count == 0) return;

            using var scope = _scopeFactory.CreateScope();
            var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
            var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();

            // Distinct items in either Staged or AlreadyStaged state.
            var distinctItems = report.Items
                .Where(i => i.State == StagedItemState.Staged || i.State == StagedItemState.AlreadyStaged)
                .Select(i => i.LocalItemId)
                .Distinct()
                .ToList();

            foreach (var localItemId in distinctItems)
            {
                var item = itemRepo.Get(localItemId);
                if (item is null) continue;
                var itemWpId = TryExtractWpId(item.ExtRef);
                // Zero or a negative value means the item carries no usable external id, so no
                // status write can be addressed to it.
                if (itemWpId <= 0) continue;

                long orderWpId = 0;
                if (item.OrderId is long oid)
                {
                    var order = orderRepo.Get(oid);
                    orderWpId = TryExtractWpId(order?.ExtRef);
                }
                // Both the item id and the parent order id must be positive before a write is
                // queued. An item whose order has no id is skipped without a log entry.
                if (orderWpId <= 0) continue;

                var res = _statusSync.Enqueue(localItemId, orderWpId, itemWpId, PrintStatusEnum.InPrint, "Stage");
                if (!res.IsSuccess)
                {
                    _logger?.LogWarning(
                        "Failed to enqueue in-print write for OrderItem={Id}: {Msg}",
                        localItemId,
                        res.Errors.FirstOrDefault()?.Message);
                }
            }
        }

        private static long TryExtractWpId(string? extRef)
        {
            if (string.IsNullOrEmpty(extRef)) return 0;
            var pipeIdx = extRef.LastIndexOf('|');
            // A pipe as the last character leaves nothing to parse, so it returns 0 instead of
            // handing an empty span to TryParse.
            if (pipeIdx < 0 || pipeIdx == extRef.Length - 1) return 0;
            // Takes the text after the last '|' as the numeric id. For example "abc|123" gives
            // 123, and "a|b|77" gives 77. No pipe, a trailing pipe or non-numeric text gives 0,
            // which callers treat as "no id".
            return long.TryParse(extRef.AsSpan(pipeIdx + 1), out var wpId) ? wpId : (long)0;
        }
    }
}
