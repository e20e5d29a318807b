using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Defaults here apply whenever a setting is absent, so changing one changes behaviour for every
/// install that never set it.
/// </summary>
public class PrintSettings
{
    public int AutoRefreshIntervalMinutes { get; set; }
    public string OutputRootPath { get; set; } = string.Empty;
    public List<string> RawSearchRoots { get; set; } = [];
    /// <summary>
    /// Compared against file extensions, so each entry keeps its leading dot; JPEG and TIFF are
    /// included alongside raw formats.
    /// </summary>
    public List<string> RawExtensions { get; set; } =
    [
        ".cr2", ".cr3", ".nef", ".nrw", ".arw", ".srf", ".sr2", ".raf",
        ".rw2", ".rwl", ".dng", ".pef", ".iiq", ".3fr", ".fff", ".x3f",
        ".raw", ".jpg", ".jpeg", ".tif", ".tiff"
    ];
    public int StatusSyncIntervalMinutes { get; set; } = 5;
    public List<string> DigitalPhotoCategoryNames { get; set; } = ["Digitální foto"];
    public List<string> DigitalDataFormatNames { get; set; } = ["Digitální data"];
    public string LabelTemplate { get; set; } =
        "^^18^**Objednávka: {order_no}**^^{cr}{email}{cr}^^14^**{prod_cat}**^^" +
        "{cr}{prod_var_type_list}";
    public int LabelColumnsPerPage { get; set; } = 3;
    public int LabelRowsPerPage { get; set; } = 8;
    public int LabelWidthPt { get; set; } = 200;
    public int LabelHeightPt { get; set; } = 120;
    public string LabelGroupMode { get; set; } = "AllInOne";
    public string LabelDestinationTemplate { get; set; } = DefaultLabelDestinationTemplate;
    /// <summary>
    /// The const exists so code outside the property initializer can fall back to the same default
    /// template.
    /// </summary>
    public const string DefaultLabelDestinationTemplate = "labels_{timestamp}{product_cat:_$0}.xlsx";

    /// <summary>
    /// Order of this list is the order segments are applied; disabled entries stay listed so their
    /// position is kept.
    /// </summary>
    public List<AggregationSegmentSetting> AggregationSegments { get; set; } =
    [
        new() { Key = "ProductCategory", Enabled = true },
        new() { Key = "Format", Enabled = true },
        new() { Key = "ProductCategoryParent", Enabled = false },
        new() { Key = "Order", Enabled = false },
    ];
}

public class AggregationSegmentSetting
{
    public string Key { get; set; } = string.Empty;
    public bool Enabled { get; set; }
}
