/*
 * Contract for global property maintenance. Each property takes a name, a code and an optional
 * parent property id, so properties can nest, and lookup by id opts in to related data through
 * includeRelated.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Creates, modifies, deletes and queries global properties.
/// </summary>
public interface IPropertyService : IService, IDisposable
{
    ValueResult<PropertyDto> Create(string name, string code, long? parentGlobalPropertyId);
    ValueResult<PropertyDto> Modify(PropertyDto dtoProperty);
    ValuesResult<PropertyDto> Delete(long globalPropertyId);
    ValuesResult<PropertyDto> GetById(long globalPropertyId, Paging paging, bool includeRelated = false);
}
