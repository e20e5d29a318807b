using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

public class ProductTreeDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public long? ParentProductTreeId { get; set; }
    /// <summary>
    /// Required, while the parent tree link is nullable. When unset it reads as 0.
    /// </summary>
    public long ProductCategoryId { get; set; }
    public bool Transient { get; set; }
}
