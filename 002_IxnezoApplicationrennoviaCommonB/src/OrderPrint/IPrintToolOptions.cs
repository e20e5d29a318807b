namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>
/// Print pipeline configuration surface.
/// </summary>
public interface IPrintToolOptions
{
    /// <summary>
    /// Search roots for the RAW pool that backs the thumbnail→RAW link.
    /// </summary>
    IReadOnlyList<string> RawSearchRoots { get; }

    /// <summary>
    /// Extensions to treat as RAW.
    /// </summary>
    IReadOnlyList<string> RawExtensions { get; }

    /// <summary>
    /// Where the batch-staging service writes per-batch project
    /// folders.
    /// </summary>
    string? OutputRootPath { get; }

    /// <summary>
    /// DataKind categories the off-machine pull should consider digital
    /// photo files.
    /// </summary>
    IReadOnlyList<string> DigitalPhotoCategoryNames { get; }

    /// <summary>
    /// DataFormat names of digital files considered during the off-machine pull.
    /// </summary>
    IReadOnlyList<string> DigitalDataFormatNames { get; }
}
