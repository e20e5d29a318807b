/*
 * Printing profile settings that a print job references through PrintingProfileId. Paper is free
 * text, colour mode and quality are byte enums, and resolution is a plain integer.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IPrintingProfile : IIdEntity, IBaseEntity, ITrackedEntity
    {
        string? Name { get; set; }
        string? Description { get; set; }
        string? PaperSize { get; set; }
        string? PaperType { get; set; }
        ColorMode ColorMode { get; set; }
        PrintQuality Quality { get; set; }
        int DPI { get; set; }        
    }
}
