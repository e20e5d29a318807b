namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

using Dtos;

/// <summary>
/// Índice del depósito RAW (base = stem de la miniatura, que es igual al stem del TIFF).
/// RefreshAsync lo construye o lo actualiza.
/// </summary>
public interface IPrintRawIndex
{
    /// <summary>
    /// Count is read together with IsBuilt, which tells whether RefreshAsync has built the index.
    /// </summary>
    bool IsBuilt { get; }
    int Count { get; }

    /// <summary>
    /// Builds the index on the first call and updates it on later ones.
    /// </summary>
    Task RefreshAsync(CancellationToken ct = default);

    /// <summary>Resuelve un fichero servido como miniatura en el índice.</summary>
    PrintRawMatchDto Resolve(string thumbUrl);

    /// <summary>Resuelve directamente por el stem.</summary>
    PrintRawMatchDto ResolveByStem(string stem);
}
