using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>
/// Off-machine digital-photo pull. Runs on the printing PC and deposits the
/// digital photo files of orders into the configured destination root.
/// </summary>
public interface IOrderPrintPullService
{
    /// <summary>
    /// Event raised periodically during a pull so progress UI can show
    /// "Copying X of N — current file: Y" rather than just an indeterminate spinner.
    /// </summary>
    event EventHandler<OrderPrintPullProgressEventArgs>? Progress;

    /// <summary>
    /// Pulls the digital photo files; <paramref name="forceFullPull"/> requests a full pull.
    /// </summary>
    Task<IValueResult<OrderPrintPullReportDto>> PullAsync(bool forceFullPull = false, CancellationToken ct = default);

    /// <summary>
    /// Returns the last pull status.
    /// </summary>
    OrderPrintPullStatusDto GetStatus();
}
