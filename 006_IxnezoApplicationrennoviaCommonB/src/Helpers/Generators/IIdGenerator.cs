namespace Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;

/// <summary>
/// Identifier generator interface.
/// </summary>
public interface IIdGenerator<TValue>
{
    /// <summary>
    /// Generates new identifier.
    /// <para>
    /// Generated value type varies depending on the generator.
    /// </para>
    /// </summary>
    /// <returns>Identifier value.</returns>
    TValue NewId();
}
