namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

public interface ITrackedEntity
{
    /// <summary>
    /// Created is always set; Changed stays null until the first update.
    /// </summary>
    DateTime Created { get; set; }
    DateTime? Changed { get; set; }
}
