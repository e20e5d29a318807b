using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Printing profiles found by name, settings, or the default.
/// </summary>
public interface IPrintingProfileRepository : IEntityRepository<IPrintingProfile>, IRepository
{
    // Profile-specific queries
    IPrintingProfile? GetByName(string name);

    IQueryable<IPrintingProfile> GetByColorMode(ColorMode colorMode);

    IQueryable<IPrintingProfile> GetByQuality(PrintQuality quality);

    IQueryable<IPrintingProfile> GetByPaperSize(string paperSize);

    IQueryable<IPrintingProfile> GetByPaperType(string paperType);

    /// <summary>
    /// Returns null when no profile is marked default.
    /// </summary>
    IPrintingProfile? GetDefault();
}
