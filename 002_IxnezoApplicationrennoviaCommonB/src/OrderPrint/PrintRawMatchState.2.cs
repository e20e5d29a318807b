namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>Resultado de resolver una miniatura en el depósito RAW.</summary>
public enum PrintRawMatchState
{
    // Encontrada.
    Matched,
    // El fichero (o su stem) no existe en el depósito.
    MissingThumb,
    // La miniatura se resuelve, pero el original fuente (TIFF) no existe.
    MissingRaw,
    // Varias miniaturas distintas apuntan al mismo stem (colisión de nombre): no se acierta.
    Ambiguous,
    // El original ya está recolectado: no se relee.
    AlreadyStaged,
}
