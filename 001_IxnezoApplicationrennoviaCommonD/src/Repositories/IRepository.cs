namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    /// <summary>
    /// Marker of every repository.
    /// </summary>
    public interface IRepository
    {
    }
}
