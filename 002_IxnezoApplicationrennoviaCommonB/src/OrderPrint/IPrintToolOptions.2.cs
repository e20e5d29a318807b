namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>
/// Configuración compartida por las herramientas de impresión.
/// </summary>
public interface IPrintToolOptions
{
    // Carpetas del repositorio RAW, en orden de búsqueda de cada miniatura.
    IReadOnlyList<string> RawSearchRoots { get; }

    // Extensiones de los ficheros fuente servibles.
    IReadOnlyList<string> RawExtensions { get; }

    // Carpeta bajo la que se construye la ruta de destino de la salida a impresión.
    string OutputRootPath { get; }

    // Nombres de las categorías base de producto de fotografía digital.
    IReadOnlyList<string> DigitalPhotoCategoryNames { get; }

    // Nombres de los formatos de datos digitales.
    IReadOnlyList<string> DigitalDataFormatNames { get; }
}
