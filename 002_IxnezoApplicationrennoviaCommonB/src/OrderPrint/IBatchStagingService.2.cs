namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

using Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Preparación digital de los pedidos aprobados para imprimir: por cada
/// pedido aprobado y su ficha, informa los metadatos y copia en local los archivos fuente
/// a su carpeta de impresión.
/// </summary>
public interface IBatchStagingService
{
    /// <summary>
    /// Raised while StageAsync runs.
    /// </summary>
    event EventHandler<BatchStageProgressEventArgs>? Progress;

    /// <summary>
    /// Cancellable; the outcome is returned as a report inside the result.
    /// </summary>
    Task<IValueResult<BatchStageReportDto>> StageAsync(BatchStageRequestDto request, CancellationToken ct = default);
}
