namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

using Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Salida hacia tienda: procesa la cola de cambios de estado de impresión
/// escribiéndolos en la base de la tienda.
/// </summary>
public interface IPrintStatusSyncService
{
    /// <summary>
    /// Takes up to batchSize queue rows per call, 50 by default.
    /// </summary>
    Task<IValueResult<PrintStatusSyncReportDto>> DrainAsync(int batchSize = 50, CancellationToken ct = default);

    /// <summary>
    /// Encola un cambio de estado pendiente de empujar a la tienda.
    /// </summary>
    IValueResult<ValueDto<long>> Enqueue(long orderItemId, long orderWpId, long itemWpId, PrintStatusEnum target, string source);

    /// <summary>Pone en cola de nuevo una fila fallida.</summary>
    IResult Retry(long queueRowId);
}
