using System.Collections.Generic;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Per-output-file report produced by the label export command.
/// </summary>
public class LabelExportReportDto : IDto
{
    /// <summary>Number of labels included in this output file.</summary>
    public int LabelCount { get; set; }

    /// <summary>
    /// Number of pages produced.
    /// </summary>
    public int PageCount { get; set; }

    /// <summary>Path to the file that was written.</summary>
    public string OutputPath { get; set; } = string.Empty;

    /// <summary>Soft errors surfaced to the operator.</summary>
    public List<string> Errors { get; } = new();
}
