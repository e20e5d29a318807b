using System.Data;
using System.Globalization;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Top-level orchestrator for the OrderPrintTool's label-export flow. Iterates
/// over the loaded label rows, slices them into one spreadsheet per group
/// (per <see cref="LabelGroupMode"/>), expands the destination template per
/// group, and writes each workbook to its own output <c>.xlsx</c>.
///
/// Async by design — the caller is the GUI Export button.
/// </summary>
public class LabelExportService : ILabelExportService
{
    private readonly OrderPrintToolOption _option;
    private readonly Microsoft.Extensions.DependencyInjection.IServiceScopeFactory? _scopeFactory;
    private readonly Microsoft.Extensions.Logging.ILogger<LabelExportService>? _logger;
    private readonly Microsoft.Extensions.Logging.ILogger<ExcelLabelGenerator>? _generatorLogger;

    public LabelExportService(
        OrderPrintToolOption option,
        Microsoft.Extensions.DependencyInjection.IServiceScopeFactory? scopeFactory = null,
        Microsoft.Extensions.Logging.ILogger<LabelExportService>? logger = null,
        Microsoft.Extensions.Logging.ILogger<ExcelLabelGenerator>? generatorLogger = null)
    {
        _option = option ?? throw new ArgumentNullException(nameof(option));
        _scopeFactory = scopeFactory;
        _logger = logger;
        _generatorLogger = generatorLogger;
    }

    /// <summary>
    /// Bins <paramref name="rows"/> by <paramref name="mode"/>, expands the
    /// user's <paramref name="destinationTemplate"/> per group, and writes one
    /// <c>.xlsx</c> per group.
    /// </summary>
    public async Task<IValueResult<LabelExportBatchReportDto>> ExportGroupedAsync(
        IReadOnlyList<LabelRowDto> rows,
        LabelGroupMode mode,
        string? destinationTemplate,
        CancellationToken ct = default)
    {
        LabelExportBatchReportDto batch = new LabelExportBatchReportDto { Mode = mode };

        // Sync fast paths still go through the async shell so the GUI's caller-side awaits do not
        // need to handle both code paths differently.
        if (rows is null || rows.Count == 0) return ValueResult<LabelExportBatchReportDto>.Success(batch);

        // Whitespace-only templates count as absent, so each group falls back to a default
        // destination.
        string? resolvedTemplate = string.IsNullOrWhiteSpace(destinationTemplate) ? null : destinationTemplate;

        // The category modes resolve parents through the product tree, so the resolver comes from a
        // scope that lives for the export.
        using var scope = _scopeFactory?.CreateScope();
        IEnumerable<LabelGroup> groups = LabelGroupSplitter.Split(rows, mode, resolvedTemplate, scope?.ServiceProvider.GetService<LabelGroupResolver>());

        // Even in a sequential dispatch there's no global lock on the file we
        // write to, so two exports going on at the same time will target the
        // same files (and crash on the second save). The caller is expected
        // to run a single ExportGroupedAsync at a time.
        var usedDefaultNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (LabelGroup group in groups)
        {
            // Groups with no destination all get the timestamped name. Two groups within the same
            // second get a -N suffix so each keeps its own path.
            string groupDestination = ResolveDestination(group.DestinationFile);
            if (string.IsNullOrWhiteSpace(group.DestinationFile))
            {
                groupDestination = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(groupDestination) ?? string.Empty,
                    LabelDestinationTemplate.Disambiguate(System.IO.Path.GetFileName(groupDestination), usedDefaultNames));
            }
            // Workbooks are written one after another; a failed group records an error and the
            // loop moves on.
            LabelExportReportDto report = await WriteOneWorkbookAsync(group.Rows, group.ResolvedCellTemplate, groupDestination, ct);
            batch.Reports.Add(report);
            // Cancellation is checked after the report is added, so finished groups keep their
            // reports while the OperationCanceledException propagates.
            ct.ThrowIfCancellationRequested();
        }

        return ValueResult<LabelExportBatchReportDto>.Success(batch);
    }

    /// <summary>
    /// Writes all <paramref name="rows"/> into one workbook at <paramref name="destinationPath"/>
    /// (blank: the timestamped default). A workbook that could not be written is a failed result.
    /// </summary>
    public async Task<IValueResult<LabelExportReportDto>> ExportAsync(
        IReadOnlyList<LabelRowDto> rows,
        string? destinationPath = null,
        CancellationToken ct = default)
    {
        LabelExportReportDto report = await WriteOneWorkbookAsync(rows, null, ResolveDestination(destinationPath), ct);
        return new ValueResult<LabelExportReportDto>(
            report,
            report.Errors.Count == 0,
            report.Errors.Select(e => new Error(e, ErrorCodes.General.UnknownError, ErrorLevelEnum.Error)));
    }

    private Task<LabelExportReportDto> WriteOneWorkbookAsync(
        IReadOnlyList<LabelRowDto> rows,
        string? resolvedCellTemplate,
        string destPath,
        CancellationToken ct)
    {
        // Count printed labels = unique (OrderNo, ProdCat) pairs, regardless of quantity.
        // Collapse per-variation rows so each distinct (OrderNo, ProdCat) becomes one row
        // regardless of how many prod_vars the order carries.
        List<LabelRowDto> collapsed = CollapseToOrderLabels(rows);

        // LabelCount is fixed before writing, so it holds even when the workbook fails.
        var report = new LabelExportReportDto { OutputPath = destPath, LabelCount = collapsed.Count };
        // The token only stops the work from starting; once running, writing is not interrupted.
        return System.Threading.Tasks.Task.Run(() =>
        {
            // The writer throws IOException when the user has the workbook open in Excel.
            // Surface that as a clear per-group error rather than letting the whole batch abort.
            try
            {
                DataTable dt = BuildDataTable(collapsed);
                // Without a group template the configured label template is used, {cr} being its line break.
                var generator = new ExcelLabelGenerator(
                    resolvedCellTemplate ?? (_option.Settings.Print.LabelTemplate ?? string.Empty).Replace("{cr}", "\n"),
                    _generatorLogger);
                report.PageCount = generator.GenerateLabels(
                    dt,
                    destPath,
                    _option.Settings.Print.LabelColumnsPerPage,
                    _option.Settings.Print.LabelRowsPerPage,
                    _option.Settings.Print.LabelWidthPt,
                    _option.Settings.Print.LabelHeightPt);
            }
            catch (System.IO.IOException ioex) when (IsFileLocked(ioex, destPath))
            {
                // Only locked-file errors are logged as warnings; any other failure is logged as
                // an error. Either way the report carries the message.
                _logger?.LogWarning(ioex, "Label output {Path} is busy", destPath);
                report.Errors.Add($"{destPath}: {ioex.Message}");
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Workbook export failed for {Path}", destPath);
                report.Errors.Add($"{destPath}: {ex.Message}");
            }
            return report;
        }, ct);
    }

    /// <summary>
    /// Places a relative destination under the configured output root (an absolute one is kept),
    /// and falls back when no destination was given: a timestamped filename in the output root.
    /// A temp directory stands in for the root when it is unset.
    /// </summary>
    private string ResolveDestination(string? destinationPath)
    {
        string root = _option.OutputRootPath;
        if (string.IsNullOrWhiteSpace(root))
        {
            // This keeps a default export writable when no output root is configured.
            root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "OrderPrintTool", "labels");
        }
        if (!string.IsNullOrWhiteSpace(destinationPath)) return System.IO.Path.Combine(root, destinationPath);

        // Local time, second resolution, matching the template's timestamp format.
        string stamp = DateTime.Now.ToString(format: "yyyy-MM-dd_HHmmss", provider: CultureInfo.InvariantCulture);
        string fileName = $"labels_{stamp}.xlsx";
        return System.IO.Path.Combine(root, fileName);
    }

    /// <summary>
    /// Collapses per-variation rows into one print label per
    /// <c>(OrderNo, ProdCat)</c> regardless of how many order_prod_variations
    /// the row carries.
    ///
    /// Output ordering is deterministic: orders sorted alphabetically by
    /// <c>order_no</c> (OrdinalIgnoreCase), then within the same order by
    /// <c>prod_cat</c>, regardless of input arrival order.
    /// </summary>
    internal static List<LabelRowDto> CollapseToOrderLabels(
        IReadOnlyList<LabelRowDto> rows)
    {
        var result = new List<LabelRowDto>();
        // The grouping key is ordinal and case-sensitive while the ordering ignores case, so "a1"
        // and "A1" stay separate labels.
        foreach (var byOrder in rows
            .GroupBy(r => (r.OrderNo, r.ProdCat))
            .OrderBy(g => g.Key.OrderNo, StringComparer.OrdinalIgnoreCase)
            .ThenBy(g => g.Key.ProdCat, StringComparer.OrdinalIgnoreCase))
        {
            // Customer and contact fields come from the first row of each group. Fields not
            // copied, such as Sku, stay at their defaults.
            var first = byOrder.First();
            // One line per variation list with its summed quantity appended → "BR4 : 1\nBR8 : 1",
            // sorted alphabetically so each line is self-contained.
            string combinedVarLines = string.Join("\n", byOrder
                .GroupBy(r => r.ProdVarTypeList ?? string.Empty)
                .OrderBy(vg => vg.Key, StringComparer.OrdinalIgnoreCase)
                .Select(vg => $"{vg.Key} : {vg.Sum(r => Math.Max(1, r.Quantity))}"));
            result.Add(new LabelRowDto
            {
                OrderNo = first.OrderNo,
                CustomerName = first.CustomerName,
                Email = first.Email,
                Phone = first.Phone,
                ProdCat = first.ProdCat,
                ProdVarTypeList = combinedVarLines,
                BatchDate = first.BatchDate,
                // Total quantity across the collapsed rows.
                Quantity = byOrder.Sum(r => Math.Max(1, r.Quantity)),
            });
        }
        return result;
    }

    /// <summary>
    /// Builds the column shape the shipped <c>Label</c> worksheet expects — see
    /// <see cref="ExcelLabelGenerator"/> for how the names map onto the
    /// <c>{order_no}</c> / <c>{customer_name}</c> / etc. cell placeholders.
    /// </summary>
    internal static DataTable BuildDataTable(IReadOnlyList<LabelRowDto> rows)
    {
        // Column order must match the value order in Rows.Add below, since values are matched by
        // position.
        var dt = new DataTable("Labels");
        dt.Columns.Add("order_no", typeof(string));
        dt.Columns.Add("customer_name", typeof(string));
        dt.Columns.Add("email", typeof(string));
        dt.Columns.Add("phone", typeof(string));
        dt.Columns.Add("prod_cat", typeof(string));
        dt.Columns.Add("prod_var_type_list", typeof(string));
        dt.Columns.Add("prod_name", typeof(string));
        dt.Columns.Add("sku", typeof(string));
        dt.Columns.Add("original_file_name", typeof(string));
        dt.Columns.Add("ordinal", typeof(string));
        // Quantity is the only non-string column.
        dt.Columns.Add("quantity", typeof(int));
        dt.Columns.Add("destination_file", typeof(string));
        dt.Columns.Add("batch_date", typeof(string));

        foreach (LabelRowDto r in rows)
        {
            dt.Rows.Add(
                r.OrderNo,
                r.CustomerName,
                r.Email,
                r.Phone,
                r.ProdCat,
                r.ProdVarTypeList,
                r.ProdName,
                r.Sku,
                r.OriginalFileName,
                r.Ordinal,
                r.Quantity,
                r.DestinationFile,
                r.BatchDate);
        }

        return dt;
    }

    /// <summary>
    /// Matches sharing (0x20) or lock (0x21) HRESULT codes, or any IOException whose message
    /// contains the path.
    /// </summary>
    private static bool IsFileLocked(System.IO.IOException ex, string path) =>
        (ex.HResult & 0xFFFF) is 0x20 /* ERROR_SHARING_VIOLATION */ or 0x21 /* ERROR_LOCK_VIOLATION */ ||
        ex.Message.Contains(path, StringComparison.OrdinalIgnoreCase);
}
