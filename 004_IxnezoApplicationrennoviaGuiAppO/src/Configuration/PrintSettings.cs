/*
 * Per-machine print output settings: the output folder, auto-refresh and status sync intervals,
 * where and how source photos are found, which categories and formats count as digital, and label
 * text, page layout, grouping and file naming. It also lists the segments that make up an output
 * group's identity, each switched on or off. Only defaults are set here.
 */
using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

public class PrintSettings
{
    /// <summary>
    /// Same text as the default of LabelDestinationTemplate below.
    /// </summary>
    public const string DefaultLabelDestinationTemplate = "labels_{timestamp}{product_cat:_$0}.xlsx";

    /// <summary>Cílová složka pro vygenerovaná tisková vstupní data.</summary>
    public string OutputRootPath { get; set; } = string.Empty;

    /// <summary>
    /// Auto-refresh interval of the tool in minutes. 0 = off (default).
    /// </summary>
    public int AutoRefreshIntervalMinutes { get; set; } = 0;

    /// <summary>
    /// Empty by default, so no folders are searched for source files until some are configured.
    /// </summary>
    public List<string> RawSearchRoots { get; set; } = new();

    /// <summary>
    /// Entries are lower-case with a leading dot; the camera RAW extensions are followed by
    /// ordinary JPEG and TIFF image extensions.
    /// </summary>
    public List<string> RawExtensions { get; set; } = new()
    {
        ".cr2", ".cr3", ".nef", ".nrw", ".arw", ".srf", ".sr2", ".raf", ".rw2", ".rwl",
        ".dng", ".pef", ".iiq", ".3fr", ".fff", ".x3f", ".raw",
        // Přímé obrázkové formáty místo RAW.
        ".jpg", ".jpeg", ".tif", ".tiff"
    };

    /// <summary>Jak často (v minutách) se synchronizuje status tisku.</summary>
    public int StatusSyncIntervalMinutes { get; set; } = 5;

    /// <summary>
    /// Názvy kategorií produktu považovaných za digitální foto.
    /// </summary>
    public List<string> DigitalPhotoCategoryNames { get; set; } = new() { "Digitální foto" };

    /// <summary>
    /// Názvy formátů produktu považovaných za digitální data.
    /// </summary>
    public List<string> DigitalDataFormatNames { get; set; } = new() { "Digitální data" };

    /// <summary>Šablona textu pro štítek objednávky.</summary>
    public string LabelTemplate { get; set; } =
        "^^18^**Objednávka: {order_no}**^^{cr}{email}{cr}^^14^**{prod_cat}**^^{cr}{prod_var_type_list}";

    // ===== Štítková stránka =====
    public int LabelColumnsPerPage { get; set; } = 3;
    /// <summary>
    /// With the default 3 columns and 8 rows, one page holds 24 labels.
    /// </summary>
    public int LabelRowsPerPage { get; set; } = 8;
    public int LabelWidthPt { get; set; } = 200;
    public int LabelHeightPt { get; set; } = 120;
    /// <summary>
    /// The inline comment lists the two recognised values; "AllInOne" is the default.
    /// </summary>
    public string LabelGroupMode { get; set; } = "AllInOne";  // AllInOne | PerProductCategory
    /// <summary>
    /// Šablona cíle pro štítkové soubory.
    /// </summary>
    public string LabelDestinationTemplate { get; set; } =
        "labels_{timestamp}{product_cat:_$0}.xlsx";

    /// <summary>
    /// Segmenty identity výstupní skupiny a jejich zapnutí.
    /// </summary>
    public List<AggregationSegmentSetting> AggregationSegments { get; set; } = new()
    {
        new AggregationSegmentSetting { Key = "ProductCategory", Enabled = true },
        new AggregationSegmentSetting { Key = "Format", Enabled = true },
        new AggregationSegmentSetting { Key = "ProductCategoryParent", Enabled = false },
        new AggregationSegmentSetting { Key = "Order", Enabled = false }
    };

}

/// <summary>Jedno nastavení segmentu identity výstupní skupiny.</summary>
public class AggregationSegmentSetting
{
    /// <summary>Klíč segmentu ("ProductCategory", "Format", "ProductCategoryParent", "Order").</summary>
    public string Key { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to false; the default list in PrintSettings turns on only ProductCategory and
    /// Format.
    /// </summary>
    public bool Enabled { get; set; }
}
