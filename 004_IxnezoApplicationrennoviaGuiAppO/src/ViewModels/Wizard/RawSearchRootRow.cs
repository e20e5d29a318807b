using System.Diagnostics.CodeAnalysis;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// Thin wrapper around a RAW-library root path so the scan dialog's source list can bind it
    /// through <see cref="BaseViewModel"/>'s change-notification.
    /// </summary>
    public class RawSearchRootRow : BaseViewModel
    {
        private string _path;

        public RawSearchRootRow(string path)
        {
            // Null is normalised to empty here and in the setter, so Path is never null.
            _path = path ?? string.Empty;
        }

        public string Path
        {
            get => _path;
            set => SetProperty(ref _path, value ?? string.Empty);
        }
    }
}
