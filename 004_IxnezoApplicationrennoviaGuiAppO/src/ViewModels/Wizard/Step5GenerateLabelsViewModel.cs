using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// Step 5 — label generation. Previews the label template (with <c>{cr}</c>
/// rendered as line breaks), groups via <see cref="LabelGroupResolver"/> for
/// destination sub-folders, and writes one Excel per group via
/// <see cref="ILabelExportService"/>.
///
/// Aggregation: dropdown picks <see cref="LabelGroupMode"/>; the resulting
/// groups get rendered into the destination template via
/// <c>{product_cat}</c>, <c>{product_cat_parent}</c>, <c>{timestamp}</c>,
/// etc.
/// </summary>
public class Step5GenerateLabelsViewModel : BaseViewModel, IWizardStep
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly WizardState _state;
    private readonly OrderPrintToolOption _option;
    private readonly ILabelExportService _labelExport;
    private readonly ILogger<Step5GenerateLabelsViewModel>? _logger;

    public string Title => Strings.Wizard_Step5_Title;
    public bool CanGoBack => true;

    private bool _canGoNext = true;
    public bool CanGoNext
    {
        get => _canGoNext;
        private set
        {
            // SetProperty presumably raises the change already, so this raises CanGoNext a second
            // time on each change.
            if (SetProperty(ref _canGoNext, value))
                OnPropertyChanged(nameof(CanGoNext));
        }
    }

    private string _templatePreview = string.Empty;
    public string TemplatePreview
    {
        get => _templatePreview;
        private set => SetProperty(ref _templatePreview, value);
    }

    private string _destinationTemplate = string.Empty;
    public string DestinationTemplate
    {
        get => _destinationTemplate;
        set
        {
            if (SetProperty(ref _destinationTemplate, value))
            {
                // Every accepted edit persists at once and rebuilds the sample, which rereads
                // label rows through the repositories.
                _option.Settings.Print.LabelDestinationTemplate = value;
                _option.SaveToFile();
                Resample();
            }
        }
    }

    private string _destinationSample = string.Empty;
    public string DestinationSample
    {
        get => _destinationSample;
        private set => SetProperty(ref _destinationSample, value);
    }

    private string _summary = string.Empty;
    public string Summary
    {
        get => _summary;
        private set => SetProperty(ref _summary, value);
    }

    private string _statusMessage = string.Empty;
    public string StatusMessage
    {
        get => _statusMessage;
        private set => SetProperty(ref _statusMessage, value);
    }

    public ObservableCollection<LabelGroupModeOption> GroupModes { get; } =
        new ObservableCollection<LabelGroupModeOption>();

    public ObservableCollection<LabelTemplatePreset> TemplatePresets { get; } =
        new ObservableCollection<LabelTemplatePreset>();

    private bool _isExporting;
    public bool IsExporting
    {
        get => _isExporting;
        private set
        {
            // The export and skip commands have to re-query CanExecute when the flag flips, or the
            // buttons stay in their old state.
            if (SetProperty(ref _isExporting, value))
            {
                (ExportCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (SkipLabelsCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    private LabelGroupModeOption? _selectedGroupMode;
    public LabelGroupModeOption? SelectedGroupMode
    {
        get => _selectedGroupMode;
        set
        {
            // A null selection is stored but not persisted and does not trigger a resample.
            if (SetProperty(ref _selectedGroupMode, value) && value is not null)
            {
                _option.Settings.Print.LabelGroupMode = value.Mode.ToString();
                _option.SaveToFile();
                Resample();
            }
        }
    }

    public ICommand ExportCommand { get; }
    public ICommand SkipLabelsCommand { get; }

    public Step5GenerateLabelsViewModel(
        IServiceScopeFactory scopeFactory,
        WizardState state,
        OrderPrintToolOption option,
        ILabelExportService labelExport,
        ILogger<Step5GenerateLabelsViewModel>? logger = null)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _state = state ?? throw new ArgumentNullException(nameof(state));
        _option = option ?? throw new ArgumentNullException(nameof(option));
        _labelExport = labelExport ?? throw new ArgumentNullException(nameof(labelExport));
        _logger = logger;

        ExportCommand = new AsyncRelayCommand(ExportAsync, () => !IsExporting);
        SkipLabelsCommand = new RelayCommand(SkipLabels, () => !IsExporting);

        SeedGroupModes();
        SeedTemplatePresets();
    }

    public Task OnEnterAsync()
    {
        TemplatePreview = (_option.Settings.Print.LabelTemplate ?? string.Empty)
            .Replace("{cr}", "\n");

        var rows = BuildLabelRows();
        // The summary counts collapsed order labels, not raw rows, so it can be lower than the
        // number of mapped items.
        var collapsed = LabelExportService.CollapseToOrderLabels(rows);
        // Rows times columns can be zero or negative in settings; the floor of 1 keeps the
        // division defined. For example, 3 columns by 8 rows gives 24 per page, so 50 labels take
        // 3 pages.
        var perPage = Math.Max(1, _option.Settings.Print.LabelColumnsPerPage * _option.Settings.Print.LabelRowsPerPage);
        // The count is floored at 1, so an empty label set still reports one page instead of zero.
        var pageCount = (int)Math.Ceiling(Math.Max(1, collapsed.Count) / (double)perPage);
        Summary = string.Format(
            Strings.Wizard_Step5_Summary_Format,
            collapsed.Count,
            pageCount,
            _option.Settings.Print.LabelColumnsPerPage,
            _option.Settings.Print.LabelRowsPerPage);

        var persisted = _option.Settings.Print.LabelGroupMode;
        var parsedMode = Enum.TryParse<LabelGroupMode>(persisted, ignoreCase: true, out var parsed)
            ? parsed
            : LabelGroupMode.AllInOne;
        // An unparsable or unknown persisted mode falls back to AllInOne, then to the first
        // option. The fallback is safe because SeedGroupModes always adds three entries.
        _selectedGroupMode = GroupModes.FirstOrDefault(o => o.Mode == parsedMode)
            ?? GroupModes.First();
        // The backing field is assigned directly so the setter does not save settings and resample
        // while entering. The change is raised by hand so the binding still refreshes.
        OnPropertyChanged(nameof(SelectedGroupMode));

        // The default template here must match the ones in ResolveSampleLeaf and ExportAsync, or
        // the preview would show a different path than the export writes.
        _destinationTemplate = string.IsNullOrWhiteSpace(_option.Settings.Print.LabelDestinationTemplate)
            ? "labels_{timestamp}{product_cat:_$0}.xlsx"
            : _option.Settings.Print.LabelDestinationTemplate;
        // The field is set directly for the same reason as the group mode: entering the step must
        // not write settings back to file.
        OnPropertyChanged(nameof(DestinationTemplate));

        // This runs after both fields are set, so the first sample uses the restored mode and
        // template.
        Resample();
        StatusMessage = string.Empty;
        return Task.CompletedTask;
    }

    public Task<bool> OnLeaveAsync() => Task.FromResult(true);

    /// <summary>
    /// Live sample: build the first group's destination path under
    /// OutputRootPath so the user sees where files land without running
    /// the export.
    /// </summary>
    private void Resample()
    {
        var sampleLeaf = ResolveSampleLeaf();
        var root = _option.OutputRootPath;
        // When no output root is configured, the bare leaf path is shown.
        var full = string.IsNullOrEmpty(root) ? sampleLeaf : Path.Combine(root, sampleLeaf);
        DestinationSample = string.Format(Strings.Wizard_Step5_DestinationSample_Format, full);
    }

    /// <summary>
    /// Path math for the preview: pick the first group under the
    /// chosen mode and resolve the template against it.
    /// </summary>
    private string ResolveSampleLeaf()
    {
        var rows = BuildLabelRows();
        var mode = _selectedGroupMode?.Mode ?? LabelGroupMode.AllInOne;
        LabelGroup first;
        // With no rows, or in AllInOne mode, no resolver is needed. An empty group stands in, so
        // category placeholders resolve against empty names.
        if (mode == LabelGroupMode.AllInOne || rows.Count == 0)
        {
            first = new LabelGroup(string.Empty, string.Empty, rows);
        }
        else
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                var resolver = scope.ServiceProvider.GetRequiredService<LabelGroupResolver>();
                var groups = resolver.Group(rows, mode);
                first = groups.Count > 0 ? groups[0] : new LabelGroup(string.Empty, string.Empty, rows);
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Resample resolver lookup failed; falling back to AllInOne sample.");
                first = new LabelGroup(string.Empty, string.Empty, rows);
            }
        }
        var template = string.IsNullOrWhiteSpace(_destinationTemplate)
            ? "labels_{timestamp}{product_cat:_$0}.xlsx"
            : _destinationTemplate;
        // DateTime.Now is taken here, so the sampled timestamp differs from the one the export
        // later produces.
        return LabelDestinationTemplate.Resolve(template, first, DateTime.Now);
    }

    private async Task ExportAsync()
    {
        // Rows are rebuilt at export time, so repository changes since entering the step are
        // picked up.
        var rows = BuildLabelRows();
        if (rows.Count == 0)
        {
            StatusMessage = Strings.Wizard_Step5_NothingToExport;
            return;
        }

        // Set only after the empty check, so the early return never leaves the commands disabled.
        IsExporting = true;

        try
        {
            var mode = _selectedGroupMode?.Mode ?? LabelGroupMode.AllInOne;
            var template = string.IsNullOrWhiteSpace(_destinationTemplate)
                ? "labels_{timestamp}{product_cat:_$0}.xlsx"
                : _destinationTemplate;

            var batchResult = await _labelExport
                .ExportGroupedAsync(rows, mode, template);

            if (batchResult.IsSuccess && batchResult.Value is { } report)
            {
                // Only the first report of the batch is kept in the wizard state, even when
                // several groups were exported.
                _state.LastLabelExport = report.Reports.FirstOrDefault();
                StatusMessage = string.Format(
                    Strings.Wizard_Step5_LabelExport_Batch_Success_Format,
                    report.Reports.Count,
                    report.TotalLabelCount,
                    report.TotalPageCount);
            }
            else
            {
                var msg = batchResult.Errors.FirstOrDefault()?.Message ?? "unknown error";
                StatusMessage = string.Format(Strings.Wizard_Step5_LabelExport_Error_Format, msg);
                _logger?.LogWarning("Label export failed: {Message}", msg);
            }
        }
        finally
        {
            IsExporting = false;
        }
    }

    private void SkipLabels()
    {
        StatusMessage = Strings.Wizard_Step5_Skipped;
        // Clearing the result tells later steps that no labels exist for this run.
        _state.LastLabelExport = null;
    }

    private void SeedGroupModes()
    {
        GroupModes.Add(new LabelGroupModeOption(
            LabelGroupMode.AllInOne,
            Strings.Wizard_Step5_Aggregation_AllInOne));
        GroupModes.Add(new LabelGroupModeOption(
            LabelGroupMode.ByProductCategoryParent,
            Strings.Wizard_Step5_Aggregation_ByProductCategoryParent));
        GroupModes.Add(new LabelGroupModeOption(
            LabelGroupMode.ByProductCategory,
            Strings.Wizard_Step5_Aggregation_ByProductCategory));
    }

    private void SeedTemplatePresets()
    {
        TemplatePresets.Add(new LabelTemplatePreset(
            Strings.Wizard_Step5_Preset_SingleNoTimestamp,
            "labels_{timestamp}.xlsx",
            ApplyPreset));
        TemplatePresets.Add(new LabelTemplatePreset(
            Strings.Wizard_Step5_Preset_Default,
            "labels_{timestamp}{product_cat:_$0}.xlsx",
            ApplyPreset));
        TemplatePresets.Add(new LabelTemplatePreset(
            Strings.Wizard_Step5_Preset_ParentFolder,
            "{product_cat_parent:$0/}labels_{timestamp}{product_cat:_$0}.xlsx",
            ApplyPreset));
    }

    private void ApplyPreset(string template)
    {
        DestinationTemplate = template;
    }

    private List<LabelRowDto> BuildLabelRows() =>
        WizardLabelRowBuilder.Build(_state, _scopeFactory);
}

public class LabelGroupModeOption
{
    public LabelGroupMode Mode { get; }
    public string Label { get; }

    public LabelGroupModeOption(LabelGroupMode mode, string label)
    {
        Mode = mode;
        Label = label;
    }
}

public class LabelTemplatePreset
{
    public string Label { get; }
    public string Template { get; }
    public ICommand ApplyCommand { get; }

    public LabelTemplatePreset(string label, string template, Action<string> applyPreset)
    {
        Label = label;
        Template = template;
        // The template is captured once, so each preset command always applies its own fixed
        // string.
        ApplyCommand = new RelayCommand(() => applyPreset(template));
    }
}

/// <summary>
/// Builder extracted from <see cref="Step5GenerateLabelsViewModel"/> so the
/// group-preview path and the export path share one source of truth for
/// label rows. Maps wizard state + repository lookups
/// onto <see cref="LabelRowDto"/>s.
/// </summary>
internal static class WizardLabelRowBuilder
{
    public static List<LabelRowDto> Build(WizardState state, IServiceScopeFactory scopeFactory)
    {
        var rows = new List<LabelRowDto>();
        // Returns early with no rows before a scope is created when nothing is mapped.
        if (state.MapRawRows.Count == 0) return rows;

        using var scope = scopeFactory.CreateScope();
        var orderRepository = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
        var itemRepository = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();
        var productCategoryRepository = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();

        // One invariant-culture date is shared by all rows in a build, so a build never mixes
        // dates.
        var today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        foreach (var row in state.MapRawRows)
        {
            var item = itemRepository.Get(row.ItemId);
            // Items missing from the repository are dropped, so there can be fewer rows than
            // mapped rows.
            if (item is null) continue;

            // Items without an order still yield a row. The order number then comes from the map
            // row, and the contact fields are empty.
            var ord = item.OrderId.HasValue ? orderRepository.Get(item.OrderId.Value) : null;

            var prodCat = string.Empty;
            if (item.ProductCategoryId.HasValue)
            {
                var cat = productCategoryRepository.Get(item.ProductCategoryId.Value);
                if (cat is not null) prodCat = cat.Name;
            }

            // Items not found in the live sync data default to quantity 1.
            state.LiveItemsByLocalId.TryGetValue(row.ItemId, out var liveItem);

            rows.Add(new LabelRowDto
            {
                OrderNo = ord?.OrderNumber ?? row.OrderNumber,
                CustomerName = BuildCustomerName(ord),
                Email = ord?.InvoiceEmail ?? string.Empty,
                Phone = ord?.InvoicePhone ?? string.Empty,
                ProdCat = prodCat,
                ProdVarTypeList = row.Variant,
                ProdName = item.Name,
                Sku = item.SKU ?? string.Empty,
                Quantity = Math.Max(1, liveItem?.Quantity ?? 1),
                BatchDate = today,
            });
        }

        return rows;
    }

    private static string BuildCustomerName(Common.Data.Itfc.Entities.IOrder? ord)
    {
        if (ord is null) return string.Empty;
        // Trim removes the separating space when either name part is missing, so both missing
        // gives an empty string.
        return $"{ord.InvoiceFName ?? string.Empty} {ord.InvoiceLName ?? string.Empty}".Trim();
    }
}
