using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Entity keyed by category and product together, so it does not use IEntityRepository and its long
/// id.
/// </summary>
public interface IMandatoryProductRepository : IRepository
{
    // Instanciate a new MandatoryProduct
    IMandatoryProduct New();

    // Get MandatoryProduct by composite superkey
    IMandatoryProduct? Get(long categoryId, long productId, bool includeTransient = false);

    // Get all MandatoryProducts for a ProductCategory
    IQueryable<IMandatoryProduct> GetByCategory(long categoryId, bool includeTransient = false);

    // Get all MandatoryProducts for a Product
    IQueryable<IMandatoryProduct> GetByProduct(long productId, bool includeTransient = false);

    // Get MandatoryProducts filtered by type
    IQueryable<IMandatoryProduct> GetByType(MandatoryProductType type, bool includeTransient = false);

    // Query MandatoryProducts with filtering/paging
    IQueryable<IMandatoryProduct> Query(IPaging paging, bool includeTransient = false);

    // Create or update a MandatoryProduct
    void Update(IMandatoryProduct entity);

    // Delete MandatoryProduct by composite superkey
    void Delete(long categoryId, long productId);

    // Delete a MandatoryProduct by its instance
    void Delete(IMandatoryProduct entity);

    // Delete all MandatoryProducts for a ProductCategory
    void DeleteByCategory(long categoryId);

    // Delete all MandatoryProducts for a Product
    void DeleteByProduct(long productId);
}
