using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

public interface IProductCategoryRepository : IEntityRepository<IProductCategory>, IRepository
{
    // Query operations
    IProductCategory? GetByCode(string code, bool includeTransient = false);

    IQueryable<IProductCategory> GetByProtectionLevel(ProtectionLevel level, bool includeTransient = false);

    IProductCategory? GetByExtRef(string extRef, bool includeTransient = false);

    /// <summary>
    /// Categories whose campaign has not yet ended, based on EndOfCampaign.
    /// </summary>
    IQueryable<IProductCategory> GetActiveCampaigns(bool includeTransient = false);

    IQueryable<IProductCategory> GetDeleted();

    IQueryable<IProductCategory> GetTransient();
}
