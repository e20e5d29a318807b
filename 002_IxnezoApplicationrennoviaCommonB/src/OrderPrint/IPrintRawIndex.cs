using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>
/// Resolves a JPEG <b>thumbnail</b> URI into the matching <b>RAW</b> source file.
/// </summary>
public interface IPrintRawIndex
{
    /// <summary>True once <see cref="RefreshAsync"/> has populated the index.</summary>
    bool IsBuilt { get; }

    /// <summary>Total RAW files indexed.</summary>
    int Count { get; }

    /// <summary>
    /// Walks every configured RAW search root and (re)builds the internal lookup map.
    /// </summary>
    Task RefreshAsync(CancellationToken ct = default);

    /// <summary>
    /// Resolve a JPEG thumbnail URI into its matching RAW.
    /// </summary>
    PrintRawMatchDto Resolve(string thumbUrl);

    /// <summary>
    /// Resolve a stem directly.
    /// </summary>
    PrintRawMatchDto ResolveByStem(string stem);
}
