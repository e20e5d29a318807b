using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services
{
    /// <summary>
    /// Avalonia storage-provider implementation of <see cref="IFolderPicker"/> — uses
    /// the application's main window's <see cref="TopLevel.StorageProvider"/>. Suggests
    /// the current path as the start location when one was given; otherwise the
    /// platform's default.
    /// </summary>
    public sealed class WindowFolderPicker : IFolderPicker
    {
        public async Task<string?> PickAsync(
            string title,
            string? startPath,
            CancellationToken ct = default)
        {
            var window = GetMainWindow();
            // With no desktop lifetime or main window there is nothing to show a dialog over, so
            // this returns null, as it does for a cancelled pick.
            if (window?.StorageProvider is null) return null;

            IStorageFolder? start = null;
            if (!string.IsNullOrWhiteSpace(startPath))
            {
                try
                {
                    // Any lookup failure leaves start null, so the dialog opens at the platform
                    // default instead of failing.
                    start = await window.StorageProvider.TryGetFolderFromPathAsync(startPath);
                }
                catch
                {
                    // ignore — fall through with no suggestion
                }
            }

            var folders = await window.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
            {
                Title = title,
                AllowMultiple = false,
                SuggestedStartLocation = start,
            });

            // Returns null when nothing was picked or when the chosen folder has no local
            // file-system path.
            return folders.FirstOrDefault()?.TryGetLocalPath();
        }

        private static Window? GetMainWindow()
        {
            if (Avalonia.Application.Current?.ApplicationLifetime
                is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                return lifetime.MainWindow;
            }
            return null;
        }
    }
}
