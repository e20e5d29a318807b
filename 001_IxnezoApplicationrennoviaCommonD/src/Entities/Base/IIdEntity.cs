/*
 * Adds a long Id key on top of IBaseEntity.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base
{
    public interface IIdEntity : IBaseEntity
    {
        long Id { get; set; }
    }
}
