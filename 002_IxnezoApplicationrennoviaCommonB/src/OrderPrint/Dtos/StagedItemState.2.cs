namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;

/// <summary>Resultado de recolectar un original.</summary>
public enum StagedItemState
{
    // Original servido y recolectado en su sitio.
    Staged,
    // Ya estaba recolectado: no se volvió a leer.
    AlreadyStaged,
    // El hash del fichero recolectado no coincide con el esperado.
    HashMismatch,
    // Error de E/S al recolectar el fichero.
    Failed,
}
