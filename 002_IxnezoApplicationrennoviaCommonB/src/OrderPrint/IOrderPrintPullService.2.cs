namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

using Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Extracción de datos de impresión. Lee los pedidos de tienda en espera de impresión,
/// les resuelve la ficha de impresión y los graba en la staging. Con forceFullPull se
/// recorre todo el histórico.
/// </summary>
public interface IOrderPrintPullService
{
    /// <summary>
    /// Raised while PullAsync runs.
    /// </summary>
    event EventHandler<OrderPrintPullProgressEventArgs>? Progress;

    /// <summary>
    /// forceFullPull defaults to false, so the whole history is walked only when the caller asks
    /// for it.
    /// </summary>
    Task<IValueResult<OrderPrintPullReportDto>> PullAsync(bool forceFullPull = false, CancellationToken ct = default);

    // Estado de la última corrida.
    OrderPrintPullStatusDto GetStatus();
}
