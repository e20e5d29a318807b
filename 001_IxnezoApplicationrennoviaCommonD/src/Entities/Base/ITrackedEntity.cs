/*
 * A non-nullable creation time and a nullable last-change time.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base
{
    public interface ITrackedEntity
    {
        DateTime Created { get; set; }
        DateTime? Changed { get; set; }
    }
}
