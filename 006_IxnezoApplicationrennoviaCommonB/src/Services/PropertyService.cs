using Ixnezo.Application.rennovia.Common.Data.Itfc;
using AutoMapper;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

/// <summary>
/// Service implementation for Property management.
/// </summary>
public class PropertyService : BaseService, IPropertyService
{
    private readonly IGlobalPropertyRepository _globalPropertyRepository;
    private readonly IProductCategoryPropertyRepository _productCategoryPropertyRepository;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyService"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="globalPropertyRepository">The global property repository.</param>
    /// <param name="productCategoryPropertyRepository">The product category property repository.</param>
    /// <param name="mapper">The mapper.</param>
    /// <param name="option">The configuration options.</param>
    /// <exception cref="ArgumentNullException">Thrown when any required dependency is null.</exception>
    public PropertyService(ILogger<PropertyService> logger, IGlobalPropertyRepository globalPropertyRepository,
        IProductCategoryPropertyRepository productCategoryPropertyRepository, IMapper mapper,
        Ixnezo.Application.rennovia.Common.Data.Itfc.Options.IOption option)
        : base(logger, mapper, option)
    {
        // Dependencies are checked when the service is built, so a missing repository fails at
        // construction rather than on the first call.
        _globalPropertyRepository = globalPropertyRepository ?? throw new ArgumentNullException(nameof(globalPropertyRepository));
        _productCategoryPropertyRepository = productCategoryPropertyRepository ?? throw new ArgumentNullException(nameof(productCategoryPropertyRepository));
    }

    /// <summary>
    /// Creates a new global property.
    /// </summary>
    /// <param name="name">The property name.</param>
    /// <param name="code">The property code.</param>
    /// <param name="parentGlobalPropertyId">Optional parent property ID.</param>
    /// <returns>Result with the created property.</returns>
    public ValueResult<PropertyDto> Create(string name, string code, long? parentGlobalPropertyId)
    {
        // The operation name is passed to Operation from BaseService, which wraps this body.
        return Operation(() =>
        {
            Logger.LogInformation("Creating new global property: Name={Name}, Code={Code}, ParentId={ParentId}", name, code, parentGlobalPropertyId);

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Property Name");
            }

            if (string.IsNullOrWhiteSpace(code))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Property Code");
            }

            // Check if property with same code already exists
            var existingProperty = _globalPropertyRepository.GetByCode(code, false);
            if (existingProperty != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Global property with code '{code}'");
            }

            // Validate parent exists if specified
            if (parentGlobalPropertyId.HasValue)
            {
                var parentProperty = _globalPropertyRepository.Get(parentGlobalPropertyId.Value);
                if (parentProperty == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound,
                        $"Parent global property with ID {parentGlobalPropertyId.Value}");
                }
            }

            // Validate tree depth (max 1 level: root -> child only, no grandchildren)
            if (!_globalPropertyRepository.ValidateTreeDepth(parentGlobalPropertyId))
            {
                throw new CodeException(ErrorCodes.Validation.TreeDepthExceeded, "1 (parent and children only, no grandchildren allowed)");
            }

            var newProperty = _globalPropertyRepository.New();
            newProperty.Name = name;
            newProperty.Code = code;
            newProperty.ParentPropertyId = parentGlobalPropertyId;

            // Update is also used to save a new entity returned by New, and Id is read only after
            // this call.
            _globalPropertyRepository.Update(newProperty);
            var dtoProperty = Mapper.Map<PropertyDto>(newProperty);

            Logger.LogInformation("Global property created successfully: ID={PropertyId}, Code={Code}", newProperty.Id, code);

            return ValueResult<PropertyDto>.Success(dtoProperty);
        }, nameof(Create));
    }

    /// <summary>
    /// Modifies an existing global property.
    /// </summary>
    /// <param name="dtoProperty">The property DTO with updated values.</param>
    /// <returns>Result with the modified property.</returns>
    public ValueResult<PropertyDto> Modify(PropertyDto dtoProperty)
    {
        return Operation(() =>
        {
            // The null-conditional operator lets the log line run before the null check without
            // throwing.
            Logger.LogInformation("Modifying global property with ID: {PropertyId}", dtoProperty?.Id);

            if (dtoProperty == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Property DTO cannot be null");
            }

            var entity = _globalPropertyRepository.Get(dtoProperty.Id);
            if (entity == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound,
                    $"Global property with ID {dtoProperty.Id}");
            }

            // Check if code is being changed and if new code already exists
            if (entity.Code != dtoProperty.Code)
            {
                var existingProperty = _globalPropertyRepository.GetByCode(dtoProperty.Code, false);
                if (existingProperty != null)
                {
                    throw new CodeException(ErrorCodes.Data.DataAlreadyExists,
                        $"Global property with code '{dtoProperty.Code}'");
                }
            }

            // Validate parent exists and doesn't create circular reference
            if (dtoProperty.ParentPropertyId.HasValue)
            {
                var parentProperty = _globalPropertyRepository.Get(dtoProperty.ParentPropertyId.Value);
                if (parentProperty == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound,
                        $"Parent global property with ID {dtoProperty.ParentPropertyId.Value}");
                }

                // Check circular reference
                if (dtoProperty.ParentPropertyId.Value == dtoProperty.Id)
                {
                    throw new CodeException(ErrorCodes.Validation.InvalidParentReference, "Property cannot be its own parent");
                }
            }

            // Validate tree depth (max 1 level: root -> child only, no grandchildren)
            if (entity.ParentPropertyId != dtoProperty.ParentPropertyId)
            {
                if (!_globalPropertyRepository.ValidateTreeDepth(dtoProperty.ParentPropertyId))
                {
                    throw new CodeException(ErrorCodes.Validation.TreeDepthExceeded, "1 (parent and children only, no grandchildren allowed)");
                }

                // Also check if the current property has children and would become depth > 1
                if (dtoProperty.ParentPropertyId.HasValue)
                {
                    // A property that has children cannot itself become a child, because its
                    // children would then sit at depth two. Moving it to the root is always
                    // allowed.
                    var children = _globalPropertyRepository.GetChildren(dtoProperty.Id, false);
                    if (children.Any())
                    {
                        throw new CodeException(ErrorCodes.Validation.InvalidParentReference,
                            "Cannot set parent for a property that has children (would exceed max tree depth of 1)");
                    }
                }
            }

            // Update properties
            Mapper.Map(dtoProperty, entity);
            // Changed is set after mapping so that any value carried in the DTO is overwritten
            // with the current UTC time.
            entity.Changed = DateTime.UtcNow;

            _globalPropertyRepository.Update(entity);
            var dtoResult = Mapper.Map<PropertyDto>(entity);

            Logger.LogInformation("Global property modified successfully: ID={PropertyId}", dtoResult.Id);

            return ValueResult<PropertyDto>.Success(dtoResult);
        }, nameof(Modify));
    }

    /// <summary>
    /// Deletes a global property and its children.
    /// </summary>
    /// <param name="globalPropertyId">The global property ID to delete.</param>
    /// <returns>Result with the deleted properties.</returns>
    public ValuesResult<PropertyDto> Delete(long globalPropertyId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Deleting global property with ID: {PropertyId}", globalPropertyId);

            // Check if property exists
            var property = _globalPropertyRepository.Get(globalPropertyId);
            if (property == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound,
                    $"Global property with ID {globalPropertyId}");
            }

            // Collect all properties to delete (recursive children)
            var propertiesToDelete = new List<IGlobalProperty>();
            // The list is ordered children first, so each child row is removed before the parent
            // it points to.
            CollectPropertiesForDeletion(globalPropertyId, propertiesToDelete);

            Logger.LogInformation("Found {Count} properties to delete (including children)", propertiesToDelete.Count);

            // All category links for every collected property are removed before any property row
            // is deleted, so no link is left pointing at a missing property.
            foreach (var propToDelete in propertiesToDelete)
            {
                // Also delete related ProductCategoryProperty relationships
                _productCategoryPropertyRepository.DeleteByProperty(propToDelete.Id);

                Logger.LogInformation("Deleted category property associations for property {PropertyId}", propToDelete.Id);
            }

            // Collect DTOs before deletion
            var deletedDtos = new List<PropertyDto>();
            // Each DTO is mapped before its Delete call, so the returned result still holds the
            // deleted values.
            foreach (var propToDelete in propertiesToDelete)
            {
                var dto = Mapper.Map<PropertyDto>(propToDelete);
                deletedDtos.Add(dto);

                _globalPropertyRepository.Delete(propToDelete.Id);
                Logger.LogInformation("Deleted global property: ID={PropertyId}, Code={Code}", propToDelete.Id, propToDelete.Code);
            }

            Logger.LogInformation("Successfully deleted {Count} global properties", deletedDtos.Count);

            return ValuesResult<PropertyDto>.Success(deletedDtos);
        }, nameof(Delete));
    }

    public ValuesResult<PropertyDto> GetById(long globalPropertyId, Paging paging, bool includeRelated = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting global property by ID: {PropertyId}, Paging: {Paging}", globalPropertyId, paging);

            // Paging is required even though at most one item can be returned.
            if (paging == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");
            }

            var entity = _globalPropertyRepository.Get(globalPropertyId);

            // Convert to list for paging
            var entityList = new List<PropertyDto>();
            // A missing ID gives a successful empty result, not error 1000 as in Modify and
            // Delete.
            if (entity != null)
            {
                var property = Mapper.Map<PropertyDto>(entity);
                entityList.Add(property);
            }

            // Apply paging
            if (!paging.IsDisabled && entityList.Count > 0)
            {
                entityList = entityList
                    .Skip(paging.Page * paging.PageSize)
                    .Take(paging.PageSize)
                    .ToList();
            }

            Logger.LogInformation("Found {Count} global properties with ID: {PropertyId}", entityList.Count, globalPropertyId);

            return ValuesResult<PropertyDto>.Success(entityList);
        }, nameof(GetById));
    }
    /// <summary>
    /// Recursively collects all properties that need to be deleted (property + all children).
    /// </summary>
    private void CollectPropertiesForDeletion(long propertyId, List<IGlobalProperty> result)
    {
        var property = _globalPropertyRepository.Get(propertyId);
        if (property == null)
        {
            // A property missing at this point is skipped rather than failing, and a vanished
            // child adds nothing.
            return;
        }

        // Recursively collect children first (to delete them first)
        var children = _globalPropertyRepository.GetChildren(propertyId, false);
        foreach (var child in children)
        {
            // Recursion has no depth guard. Create and Modify limit the tree to one level, so this
            // normally goes only one level deep.
            CollectPropertiesForDeletion(child.Id, result);
        }

        // Add parent after children
        result.Add(property);
    }
}
