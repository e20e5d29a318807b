namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Contracts;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Global properties can hang under a parent property.
/// </summary>
public interface IPropertyService : IService
{
    /// <summary>
    /// parentGlobalPropertyId is nullable, so a property may have no parent.
    /// </summary>
    public ValueResult<PropertyDto> Create(string name, string code, long? parentGlobalPropertyId);
    public ValueResult<PropertyDto> Modify(PropertyDto dtoProperty);
    public ValuesResult<PropertyDto> Delete(long globalPropertyId);
    /// <summary>
    /// includeRelated defaults to false.
    /// </summary>
    public ValuesResult<PropertyDto> GetById(long globalPropertyId, Paging paging, bool includeRelated = false);
}
