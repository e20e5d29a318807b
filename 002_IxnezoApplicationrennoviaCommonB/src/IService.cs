namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    /// <summary>
    /// Marker of every business service.
    /// </summary>
    public interface IService
    {
    }
}
