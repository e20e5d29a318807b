namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Product operations; Delete and GetById work on sets of ids rather than a single one.
/// </summary>
public interface IProductService : IService

{
    public ValueResult<ProductDto> Create(ProductDto dtoProduct);
    /// <summary>
    /// Name and globalPropertyId are optional; the result is a list, so one call may yield several
    /// products.
    /// </summary>
    public ValuesResult<ProductDto> CreateByCategory(long productCategoryId, long mediaThumbId, string? name = null, long? globalPropertyId = null);
    public ValueResult<ProductDto> Modify(ProductDto dtoProduct);
    /// <summary>
    /// deleteRelated defaults to true, so related data goes with the products unless the caller
    /// passes false.
    /// </summary>
    public ValuesResult<ProductDto> Delete(IEnumerable<long> productIds, bool deleteRelated = true);
    public ValuesResult<ProductDto> GetById(IEnumerable<long> productIds, Paging paging);
    /// <summary>
    /// The filter may be null.
    /// </summary>
    public ValuesResult<ProductDto> GetByFilter(ProductFilterDto? dtoFilterProduct, Paging paging);
}
