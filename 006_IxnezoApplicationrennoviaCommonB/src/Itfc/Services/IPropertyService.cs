using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Interface for Property management service.
/// </summary>
public interface IPropertyService : IService
{
    /// <summary>
    /// Creates a new global property.
    /// </summary>
    /// <param name="name">The property name.</param>
    /// <param name="code">The property code.</param>
    /// <param name="parentGlobalPropertyId">Optional parent property ID.</param>
    /// <returns>Result with the created property.</returns>
    ValueResult<PropertyDto> Create(string name, string code, long? parentGlobalPropertyId);

    /// <summary>
    /// Modifies an existing global property.
    /// </summary>
    /// <param name="dtoProperty">The property DTO with updated values.</param>
    /// <returns>Result with the modified property.</returns>
    ValueResult<PropertyDto> Modify(PropertyDto dtoProperty);

    /// <summary>
    /// Deletes a global property and its children.
    /// </summary>
    /// <param name="globalPropertyId">The global property ID.</param>
    /// <returns>Result with deleted properties.</returns>
    ValuesResult<PropertyDto> Delete(long globalPropertyId);

    /// <summary>
    /// Gets global properties matching the specified criteria with optional related entities.
    /// </summary>
    /// <param name="globalPropertyId">The global property ID.</param>
    /// <param name="paging">Paging information.</param>
    /// <param name="includeRelated">Whether to include related entities in the DTOs.</param>
    /// <returns>Result with the property.</returns>
    ValuesResult<PropertyDto> GetById(long globalPropertyId, Paging paging, bool includeRelated = false);
}
