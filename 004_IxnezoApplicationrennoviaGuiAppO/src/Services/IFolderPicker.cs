namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

public interface IFolderPicker
{
    /// <summary>
    /// Returns null when no folder was chosen; callers must treat that as a cancel, not an error.
    /// </summary>
    Task<string?> PickAsync(string title, string? startPath, CancellationToken ct = default);
}
