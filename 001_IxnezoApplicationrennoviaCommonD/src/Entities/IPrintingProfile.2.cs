using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

public interface IPrintingProfile : IIdEntity, IBaseEntity, ITrackedEntity
{
    string Name { get; set; }
    string? Description { get; set; }
    string PaperSize { get; set; }
    string PaperType { get; set; }
    ColorMode ColorMode { get; set; }
    PrintQuality Quality { get; set; }
    /// <summary>
    /// Holds a single DPI value, whereas IMedia keeps separate DpiW and DpiH.
    /// </summary>
    int DPI { get; set; }
}
