/*
 * Per-machine file logging settings: whether a log file is written, the lowest severity kept, and
 * how many days of logs are retained.
 */
namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

public class LoggingSettings
{
    /// <summary>Whether events are written to a log file (diagnostics).</summary>
    public bool FileEnabled { get; set; } = true;

    /// <summary>Minimum event severity written to the file (Trace/Debug/Information/Warning/Error/Critical).</summary>
    public string MinLevel { get; set; } = "Information";

    /// <summary>Log retention in days.</summary>
    public int RetentionDays { get; set; } = 14;
}
