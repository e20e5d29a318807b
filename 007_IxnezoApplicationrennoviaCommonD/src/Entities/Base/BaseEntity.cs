using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Entities.Base
{
    /// <summary>
    /// Empty root type. ProductCategoryProperty derives from it directly and so has no Id.
    /// </summary>
    public abstract class BaseEntity : IBaseEntity
    {
    }
}
