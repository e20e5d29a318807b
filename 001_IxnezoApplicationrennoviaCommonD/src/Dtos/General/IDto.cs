namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Marker of every data-transfer object that a result or a REST call carries.
/// </summary>
public interface IDto
{
}
