namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base
{
    /// <summary>
    /// Marker of every persisted entity; repositories constrain their entity type to it.
    /// </summary>
    public interface IBaseEntity
    {
    }
}
