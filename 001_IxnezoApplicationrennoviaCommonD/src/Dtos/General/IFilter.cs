namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Marker of a filter DTO for list queries.
/// </summary>
public interface IFilter
{
}
