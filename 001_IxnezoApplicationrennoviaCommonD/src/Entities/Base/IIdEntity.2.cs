namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

public interface IIdEntity : IBaseEntity
{
    /// <summary>
    /// Primary key used by IEntityRepository Get, Delete and DeleteMore.
    /// </summary>
    long Id { get; set; }
}
