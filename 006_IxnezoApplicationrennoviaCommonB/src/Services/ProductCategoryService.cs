using Ixnezo.Application.rennovia.Common.Data.Itfc;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

/// <summary>
/// Catalogue service for product categories, their attribute option prices, the category tree and
/// mandatory products. Every public method runs its body through Operation and reports failures by
/// throwing CodeException inside it.
/// </summary>
public class ProductCategoryService : BaseService, IProductCategoryService
{
    private readonly IProductCategoryRepository _productCategoryRepository;
    private readonly IProductTreeRepository _productTreeRepository;
    private readonly IProductCategoryPropertyRepository _productCategoryPropertyRepository;
    private readonly IGlobalPropertyRepository _globalPropertyRepository;
    private readonly IMandatoryProductRepository _mandatoryProductRepository;
    private readonly IProductRepository _productRepository;

    public ProductCategoryService(
        ILogger<ProductCategoryService> logger,
        IProductCategoryRepository productCategoryRepository,
        IProductTreeRepository productTreeRepository,
        IProductCategoryPropertyRepository productCategoryPropertyRepository,
        IGlobalPropertyRepository globalPropertyRepository,
        IMandatoryProductRepository mandatoryProductRepository,
        IProductRepository productRepository,
        IMapper mapper,
        IOption option)
        : base(logger, mapper, option)
    {
        // Each dependency is checked here, so the methods below can use the repositories without
        // null checks.
        _productCategoryRepository = productCategoryRepository ?? throw new ArgumentNullException(nameof(productCategoryRepository));
        _productTreeRepository = productTreeRepository ?? throw new ArgumentNullException(nameof(productTreeRepository));
        _productCategoryPropertyRepository = productCategoryPropertyRepository ?? throw new ArgumentNullException(nameof(productCategoryPropertyRepository));
        _globalPropertyRepository = globalPropertyRepository ?? throw new ArgumentNullException(nameof(globalPropertyRepository));
        _mandatoryProductRepository = mandatoryProductRepository ?? throw new ArgumentNullException(nameof(mandatoryProductRepository));
        _productRepository = productRepository ?? throw new ArgumentNullException(nameof(productRepository));
    }

    public ValueResult<ProductCategoryDto> Create(string name, string code)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Creating new product category: Name={Name}, Code={Code}", name, code);

            // Validate input parameters
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Category Name");
            }
            if (string.IsNullOrWhiteSpace(code))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Category Code");
            }

            // Check if category with same code already exists
            if(_productCategoryRepository.GetByCode(code) != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, "Product category with code '" + code + "'");
            }

            // Create product category
            var productCategory = _productCategoryRepository.New();

            // Update product category
            productCategory.Name = name;
            productCategory.Code = code;

            _productCategoryRepository.Update(productCategory);

            var dtoProductCategory = Mapper.Map<ProductCategoryDto>(productCategory);

            Logger.LogInformation("Product category created successfully: ID={CategoryId}, Code={Code}", productCategory.Id, code);

            return ValueResult<ProductCategoryDto>.Success(dtoProductCategory);
        }, nameof(Create));
    }

    public ValueResult<ProductCategoryDto> Modify(ProductCategoryDto dtoProductCategory)
    {
        return Operation(() =>
        {
            // The null-conditional is needed because this log line runs before the null check
            // below.
            Logger.LogInformation("Modifying product category with ID: {CategoryId}", dtoProductCategory?.Id);

            // Validate parameters
            if (dtoProductCategory == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Product category DTO cannot be null");
            }

            var existingCategory = _productCategoryRepository.Get(dtoProductCategory.Id);
            if (existingCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {dtoProductCategory.Id}");
            }

            // Check if code is being changed and if new code already exists
            if (existingCategory.Code != dtoProductCategory.Code && _productCategoryRepository.GetByCode(dtoProductCategory.Code) != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, "Product category with code '" + dtoProductCategory.Code + "'");
            }

            // This copies the DTO onto the tracked entity and overwrites the mapped fields with
            // the caller's values.
            Mapper.Map(dtoProductCategory, existingCategory);

            // Changed is set after the mapping, so a value sent in the DTO never survives.
            existingCategory.Changed = DateTime.UtcNow;

            _productCategoryRepository.Update(existingCategory);

            var dtoResultProductCategory = Mapper.Map<ProductCategoryDto>(existingCategory);

            Logger.LogInformation("Product category modified successfully: ID={CategoryId}", dtoResultProductCategory.Id);

            return ValueResult<ProductCategoryDto>.Success(dtoResultProductCategory);
        }, nameof(Modify));
    }

    public ValuesResult<ProductCategoryDto> Delete(long productCategoryId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Deleting product category with ID: {CategoryId}", productCategoryId);

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            if (productCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            // Check if category is used in any product tree
            var isUsedInTree = _productTreeRepository.GetByCategory(productCategoryId);
            if (isUsedInTree != null)
            {
                throw new CodeException(ErrorCodes.Data.DataInUse, $"Product category with ID {productCategoryId} is used in product tree structure");
            }

            // The result is mapped before the delete, so it still shows the removed category.
            var dtoProductCategory = Mapper.Map<ProductCategoryDto>(productCategory);

            _productCategoryRepository.Delete(productCategoryId);

            Logger.LogInformation("Product category deleted successfully: ID={CategoryId}", productCategoryId);
            return ValuesResult<ProductCategoryDto>.Success([dtoProductCategory]);
        }, nameof(Delete));
    }

    public ValuesResult<ProductCategoryDto> GetById(long productCategoryId, Paging paging, bool includeRelated = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting product category by ID: {CategoryId}, Paging: {Paging}", productCategoryId, paging);

            // Paging is required even though at most one row is returned.
            if (paging == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");
            }

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            // A missing category is not an error here. The result is just an empty list.
            List<ProductCategoryDto> dtoProductCategories = [];

            if (productCategory != null)
            {
                var dtoProductCategory = Mapper.Map<ProductCategoryDto>(productCategory);
                dtoProductCategories.Add(dtoProductCategory);
            }

            // Apply paging
            if (!paging.IsDisabled && dtoProductCategories.Count > 0)
            {
                dtoProductCategories = dtoProductCategories
                    .Skip(paging.Page * paging.PageSize)
                    .Take(paging.PageSize)
                    .ToList();
            }

            Logger.LogInformation("Found {Count} product categories with ID: {CategoryId}", dtoProductCategories.Count, productCategoryId);

            return ValuesResult<ProductCategoryDto>.Success(dtoProductCategories);
        }, nameof(GetById));
    }

    public ValuesResult<ProductCategoryPropertyDto> GetCategoryProperties(long productCategoryId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting properties for category: {CategoryId}", productCategoryId);

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            if (productCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            var categoryProperties = _productCategoryPropertyRepository.GetByCategory(productCategoryId);
            var dtoCategoryProperties = new List<ProductCategoryPropertyDto>();

            foreach (var categoryProperty in categoryProperties)
            {
                var globalProperty = _globalPropertyRepository.Get(categoryProperty.GlobalPropertyId);
                if (globalProperty != null)
                {
                    var dtoCategoryProperty = MapToProductCategoryPropertyDto(categoryProperty, globalProperty);
                    dtoCategoryProperties.Add(dtoCategoryProperty);
                }
            }

            Logger.LogInformation("Found {Count} properties for category {CategoryId}", dtoCategoryProperties.Count, productCategoryId);

            return ValuesResult<ProductCategoryPropertyDto>.Success(dtoCategoryProperties);
        }, nameof(GetCategoryProperties));
    }

    public ValueResult<ProductCategoryPropertyDto> AddCategoryProperty(long productCategoryId, long globalPropertyId, decimal? price)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Adding property {PropertyId} to category {CategoryId} with price {Price}", 
                globalPropertyId, productCategoryId, price);

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            if (productCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            var globalProperty = _globalPropertyRepository.Get(globalPropertyId);
            if (globalProperty == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Global property with ID {globalPropertyId}");
            }
            else if (globalProperty.ParentPropertyId != null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidParentReference, $"Global property with ID {globalPropertyId} is a child property and cannot be assigned directly");
            }

            // Whether the property has children decides the mode. A property with children is
            // never stored against the category itself; only its children get rows.
            var childrenOfProperty = _globalPropertyRepository.GetChildren(globalPropertyId).ToList();
            // Check if this property has children (is a root property)
            if (childrenOfProperty.Any()) // This is a root property
            {
                Logger.LogInformation("Property {PropertyId} is a root property with {Count} children", globalPropertyId, childrenOfProperty.Count);

                int addedChildrenCount = 0;
                ProductCategoryPropertyDto dtoNewCategoryProperty = null;
                // Children that are already assigned are skipped rather than rejected, so a repeat
                // call adds only the missing ones. Every new child gets the same price.
                foreach (var child in childrenOfProperty)
                {
                    // Check if this child property is already assigned to the category
                    var existingChildCategoryProperty = _productCategoryPropertyRepository.Get(child.Id, productCategoryId);
                    
                    if (existingChildCategoryProperty == null)
                    {
                        // Create new product category property for this child
                        var categoryPropertyChild = _productCategoryPropertyRepository.New();
                        categoryPropertyChild.GlobalPropertyId = child.Id;
                        categoryPropertyChild.ProductCategoryId = productCategoryId;
                        // A null price is stored as 0, so a price of null and a price of 0 cannot
                        // be told apart afterwards.
                        categoryPropertyChild.Price = price ?? 0;

                        _productCategoryPropertyRepository.Update(categoryPropertyChild);
                        // Only the last added child is returned, so the result stands for one row
                        // even when several were created.
                        dtoNewCategoryProperty = MapToProductCategoryPropertyDto(categoryPropertyChild, child);
                        addedChildrenCount++;

                        Logger.LogInformation("Added child property {ChildPropertyId} to category {CategoryId}", child.Id, productCategoryId);
                    }
                    else
                    {
                        Logger.LogInformation("Child property {ChildPropertyId} already exists for category {CategoryId}, skipping", 
                            child.Id, productCategoryId);
                    }
                }

                // This fails only when every child was already present. One new child is enough
                // for success.
                if (addedChildrenCount == 0)
                {
                    throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"All child properties of root property {globalPropertyId} are already assigned to category {productCategoryId}");
                }
                
                Logger.LogInformation("Added {Count} child properties to category {CategoryId}", addedChildrenCount, productCategoryId);

                return ValueResult<ProductCategoryPropertyDto>.Success(dtoNewCategoryProperty);
            }
            else
            {
                // This is a root property without children - add it directly
                // Check if this property is already assigned to the category
                var existingCategoryProperty = _productCategoryPropertyRepository.Get(globalPropertyId, productCategoryId);
                if (existingCategoryProperty != null)
                {
                    throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Property {globalPropertyId} is already assigned to category {productCategoryId}");
                }

                var categoryProperty = _productCategoryPropertyRepository.New();
                // Create new product category property
                categoryProperty.GlobalPropertyId = globalPropertyId;
                categoryProperty.ProductCategoryId = productCategoryId;
                categoryProperty.Price = price ?? 0;

                _productCategoryPropertyRepository.Update(categoryProperty);

                var dtoNewCategoryProperty = MapToProductCategoryPropertyDto(categoryProperty, globalProperty);

                Logger.LogInformation("Added property {PropertyId} to category {CategoryId}", globalPropertyId, productCategoryId);

                return ValueResult<ProductCategoryPropertyDto>.Success(dtoNewCategoryProperty);
            }
        }, nameof(AddCategoryProperty));
    }

    public ValueResult<ProductCategoryPropertyDto> ModifyCategoryProperty(long productCategoryId, long globalPropertyId, decimal? price)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Modifying property {PropertyId} for category {CategoryId} with new price {Price}", 
                globalPropertyId, productCategoryId, price);

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            if (productCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            var globalProperty = _globalPropertyRepository.Get(globalPropertyId);
            if (globalProperty == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Global property with ID {globalPropertyId}");
            }
            else if (globalProperty.ParentPropertyId != null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidParentReference, $"Global property with ID {globalPropertyId} is a child property and cannot be modified directly");
            }

            var childrenOfProperty = _globalPropertyRepository.GetChildren(globalPropertyId).ToList();
            if (childrenOfProperty.Any()) // This is a root property
            {
                Logger.LogInformation("Property {PropertyId} is a root property with {Count} children", globalPropertyId, childrenOfProperty.Count);

                int modifiedChildrenCount = 0;
                ProductCategoryPropertyDto dtoCategoryProperty = null;
                // Children without a row for this category are skipped. The price is written to
                // every child that has one.
                foreach (var child in childrenOfProperty)
                {
                    var categoryPropertyChild = _productCategoryPropertyRepository.Get(child.Id, productCategoryId);
                    
                    if (categoryPropertyChild != null)
                    {
                        // Update price for this child
                        categoryPropertyChild.Price = price ?? 0;
                        _productCategoryPropertyRepository.Update(categoryPropertyChild);
                        
                        // As in AddCategoryProperty, the returned value is the last modified child
                        // only.
                        dtoCategoryProperty = MapToProductCategoryPropertyDto(categoryPropertyChild, child);
                        modifiedChildrenCount++;

                        Logger.LogInformation("Modified child property {ChildPropertyId} for category {CategoryId}", child.Id, productCategoryId);
                    }
                    else
                    {
                        Logger.LogInformation("Child property {ChildPropertyId} not assigned to category {CategoryId}, skipping", child.Id, productCategoryId);
                    }
                }

                // This fails only when none of the children are assigned to the category.
                if (modifiedChildrenCount == 0)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"No child properties of root property {globalPropertyId} are assigned to category {productCategoryId}");
                }
                    
                Logger.LogInformation("Modified {Count} child properties for category {CategoryId}", modifiedChildrenCount, productCategoryId);

                return ValueResult<ProductCategoryPropertyDto>.Success(dtoCategoryProperty);
            }
            else
            {
                // This is a root property without children - modify it directly
                var categoryProperty = _productCategoryPropertyRepository.Get(globalPropertyId, productCategoryId);
                if (categoryProperty == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"Property {globalPropertyId} is not assigned to category {productCategoryId}");
                }

                categoryProperty.Price = price ?? 0;

                _productCategoryPropertyRepository.Update(categoryProperty);

                var dtoNewCategoryProperty = MapToProductCategoryPropertyDto(categoryProperty, globalProperty);

                Logger.LogInformation("Modified property {PropertyId} for category {CategoryId}", globalPropertyId, productCategoryId);

                return ValueResult<ProductCategoryPropertyDto>.Success(dtoNewCategoryProperty);
            }
        }, nameof(ModifyCategoryProperty));
    }

    public ValuesResult<ProductCategoryPropertyDto> RemoveCategoryProperty(long productCategoryId, long globalPropertyId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Removing property {PropertyId} from category {CategoryId}", globalPropertyId, productCategoryId);

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            if (productCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            var globalProperty = _globalPropertyRepository.Get(globalPropertyId);
            if (globalProperty == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Global property with ID {globalPropertyId}");
            }
            else if(globalProperty.ParentPropertyId != null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidParentReference, $"Global property with ID {globalPropertyId} is a child property and cannot be removed directly");
            }

            var childrenOfProperty = _globalPropertyRepository.GetChildren(globalPropertyId).ToList();

            // Check if this property has children (is a root property)
            if (childrenOfProperty.Any()) // This is a root property
            {
                Logger.LogInformation("Property {PropertyId} is a root property with {Count} children", globalPropertyId, childrenOfProperty.Count);

                var removedChildProperties = new List<ProductCategoryPropertyDto>();
                // Each child is mapped before its row is deleted, so the result lists all the
                // removed rows.
                foreach (var child in childrenOfProperty)
                {

                    var categoryPropertyChild = _productCategoryPropertyRepository.Get(child.Id, productCategoryId);

                    if (categoryPropertyChild != null)
                    {
                        var dtoChildProperty = MapToProductCategoryPropertyDto(categoryPropertyChild, child);
                        removedChildProperties.Add(dtoChildProperty);

                        // Remove this child property from category
                        _productCategoryPropertyRepository.Delete(categoryPropertyChild);

                        Logger.LogInformation("Removed child property {ChildPropertyId} from category {CategoryId}", child.Id, productCategoryId);
                    }
                    else
                    {
                        Logger.LogInformation("Child property {ChildPropertyId} not assigned to category {CategoryId}, skipping", child.Id, productCategoryId);
                    }
                }

                // This fails only when no child row was found. Partial assignments are removed
                // without error.
                if (removedChildProperties.Count == 0)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"No child properties of root property {globalPropertyId} are assigned to category {productCategoryId}");
                }
                
                Logger.LogInformation("Removed {Count} child properties from category {CategoryId}", removedChildProperties.Count, productCategoryId);

                return ValuesResult<ProductCategoryPropertyDto>.Success(removedChildProperties);
            }
            else
            {
                // This is a root property without children - remove it directly
                var categoryProperty = _productCategoryPropertyRepository.Get(globalPropertyId, productCategoryId);
                if (categoryProperty == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"Property {globalPropertyId} is not assigned to category {productCategoryId}");
                }

                // The mapping happens before the Delete, while the row can still be read.
                var dtoCategoryProperty = MapToProductCategoryPropertyDto(categoryProperty, globalProperty);

                _productCategoryPropertyRepository.Delete(categoryProperty);

                Logger.LogInformation("Removed property {PropertyId} from category {CategoryId}", globalPropertyId, productCategoryId);

                return ValuesResult<ProductCategoryPropertyDto>.Success([dtoCategoryProperty]);
            }
        }, nameof(RemoveCategoryProperty));
    }

    public ValuesResult<ProductCategoryDto> GetByIds(IEnumerable<long> productCategoryIds, Paging paging)
    {
        return Operation(() =>
        {
            // The empty fallback keeps this log line from failing when the ids are null, before
            // they are validated.
            Logger.LogInformation("Getting product categories by IDs: {CategoryIds}, Paging: {Paging}", 
                string.Join(", ", productCategoryIds ?? Enumerable.Empty<long>()), paging);

            if (paging == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");
            }

            // Null or empty ids give an empty success, and the repository is not queried.
            if (productCategoryIds == null || !productCategoryIds.Any())
            {
                return ValuesResult<ProductCategoryDto>.Success([]);
            }

            // Get product categories by IDs with paging
            var productCategories = _productCategoryRepository.GetMore(productCategoryIds, paging);
            var dtoProductCategories = Mapper.Map<IEnumerable<ProductCategoryDto>>(productCategories);

            Logger.LogInformation("Found {Count} product categories", dtoProductCategories.Count());

            return ValuesResult<ProductCategoryDto>.Success(dtoProductCategories);
        }, nameof(GetByIds));
    }

    public ValuesResult<ProductCategoryDto> GetByStructure(IEnumerable<ProductTreeDto> dtoProductTrees, Paging paging)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting product categories by structure, Paging: {Paging}", paging);

            if (paging == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");
            }

            // Null or empty trees give an empty success, not an error.
            if (dtoProductTrees == null || !dtoProductTrees.Any())
            {
                return ValuesResult<ProductCategoryDto>.Success([]);
            }

            // Extract category IDs from product trees
            var categoryIds = dtoProductTrees.Select(t => t.ProductCategoryId).Distinct().ToList();

            // Get product categories by IDs with paging
            var productCategories = _productCategoryRepository.GetMore(categoryIds, paging);
            var dtoProductCategories = Mapper.Map<IEnumerable<ProductCategoryDto>>(productCategories);

            Logger.LogInformation("Found {Count} product categories by structure", dtoProductCategories.Count());

            return ValuesResult<ProductCategoryDto>.Success(dtoProductCategories);
        }, nameof(GetByStructure));
    }

    // Product Tree operations implementation
    public ValuesResult<ProductTreeDto> GetChildCategoriesStructure(long? productTreeId, bool isRecursive = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting child categories structure: TreeId={TreeId}, Recursive={IsRecursive}", productTreeId, isRecursive);

            IEnumerable<IProductTree> productTrees;

            // A given id must exist. Null means the call starts from the root nodes.
            if (productTreeId.HasValue)
            {
                // Validate that the tree node exists
                var parentNode = _productTreeRepository.Get(productTreeId.Value);
                if (parentNode == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product tree node with ID {productTreeId.Value}");
                }

                if (isRecursive)
                {
                    // Get all descendants recursively
                    productTrees = _productTreeRepository.GetDescendants(productTreeId.Value);
                }
                else
                {
                    // Get only direct children
                    productTrees = _productTreeRepository.GetChildren(productTreeId.Value);
                }
            }
            else
            {
                // Get all root nodes (no parent)
                var rootNodes = _productTreeRepository.GetRoots().ToList();
                if (isRecursive)
                {
                    // Get all nodes recursively starting from roots
                    var allNodes = new List<IProductTree>(rootNodes);
                    foreach (var root in rootNodes)
                    {
                        var descendants = _productTreeRepository.GetDescendants(root.Id);
                        allNodes.AddRange(descendants);
                    }
                    productTrees = allNodes;
                }
                else
                {
                    // Without recursion and without an id, only the root nodes are returned.
                    productTrees = rootNodes;
                }
            }

            var dtoProductTrees = Mapper.Map<IEnumerable<ProductTreeDto>>(productTrees);

            Logger.LogInformation("Found {Count} tree nodes", dtoProductTrees.Count());

            return ValuesResult<ProductTreeDto>.Success(dtoProductTrees);
        }, nameof(GetChildCategoriesStructure));
    }

    public ValuesResult<ProductTreeDto> AssignProductCategoriesStructure(long? productTreeId, IEnumerable<long> productCategoryIds)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Assigning product categories to tree structure: ParentTreeId={TreeId}, CategoryIds={CategoryIds}",
                productTreeId, string.Join(", ", productCategoryIds ?? Enumerable.Empty<long>()));

            // Unlike the lookups, an empty id list is an error here.
            if (productCategoryIds == null || !productCategoryIds.Any())
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Product category IDs cannot be empty");
            }

            // Validate that parent tree node exists (if specified)
            if (productTreeId.HasValue)
            {
                var parentNode = _productTreeRepository.Get(productTreeId.Value);
                if (parentNode == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product tree node with ID {productTreeId.Value}");
                }
            }

            var createdNodes = new List<IProductTree>();

            // Each id is checked inside the loop, one at a time.
            foreach (var categoryId in productCategoryIds)
            {
                // Validate that product category exists
                var category = _productCategoryRepository.Get(categoryId);
                if (category == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {categoryId}");
                }

                // Check if this category is already used in another tree node
                var existingTreeNode = _productTreeRepository.GetByCategory(categoryId);
                if (existingTreeNode != null)
                {
                    throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Product category with ID {categoryId} is already assigned to tree node {existingTreeNode.Id}");
                }

                // Create tree node
                var treeNode = _productTreeRepository.New();
                // Every category in this call gets a new node under the same parent.
                treeNode.ParentProductTreeId = productTreeId;
                treeNode.ProductCategoryId = categoryId;

                _productTreeRepository.Update(treeNode);
                createdNodes.Add(treeNode);

                Logger.LogInformation("Created tree node: ID={TreeNodeId}, CategoryId={CategoryId}, ParentId={ParentId}",
                    treeNode.Id, categoryId, productTreeId);
            }

            // Map to DTOs and return
            var dtoCreatedNodes = Mapper.Map<IEnumerable<ProductTreeDto>>(createdNodes);

            Logger.LogInformation("Successfully assigned {Count} categories to tree structure", createdNodes.Count);

            return ValuesResult<ProductTreeDto>.Success(dtoCreatedNodes);
        }, nameof(AssignProductCategoriesStructure));
    }

    public ValuesResult<ProductTreeDto> RemoveProductCategoriesStructure(long? productTreeId, IEnumerable<long> productCategoryIds)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Removing product categories from tree structure: ParentTreeId={TreeId}, CategoryIds={CategoryIds}",
                productTreeId, string.Join(", ", productCategoryIds ?? Enumerable.Empty<long>()));

            if (productCategoryIds == null || !productCategoryIds.Any())
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Product category IDs cannot be empty");
            }

            var removedNodes = new List<IProductTree>();

            foreach (var categoryId in productCategoryIds)
            {
                // Find tree node for this category
                var treeNode = _productTreeRepository.GetByCategory(categoryId);
                
                if (treeNode == null)
                {
                    // A category that is not in the tree is skipped with a warning. The call can
                    // therefore succeed and remove nothing.
                    Logger.LogWarning("Product category {CategoryId} is not in tree structure, skipping", categoryId);
                    continue;
                }

                // Validate that the node belongs to the specified parent (if specified)
                if (productTreeId.HasValue && treeNode.ParentProductTreeId != productTreeId.Value)
                {
                    throw new CodeException(ErrorCodes.Validation.InvalidParentReference, $"Product category {categoryId} is not a child of tree node {productTreeId.Value}");
                }

                // Check if node has children
                var children = _productTreeRepository.GetChildren(treeNode.Id);
                // Only leaf nodes can be removed here. DeleteStructure is the call that removes
                // whole subtrees.
                if (children.Any())
                {
                    throw new CodeException(ErrorCodes.Data.DataInUse, $"Tree node {treeNode.Id} has child nodes and cannot be removed");
                }

                // Remove tree node
                removedNodes.Add(treeNode);
                _productTreeRepository.Delete(treeNode.Id);
                
                Logger.LogInformation("Removed tree node: ID={TreeNodeId}, CategoryId={CategoryId}", treeNode.Id, categoryId);
            }

            // Map to DTOs and return
            var dtoRemovedNodes = Mapper.Map<IEnumerable<ProductTreeDto>>(removedNodes);

            Logger.LogInformation("Successfully removed {Count} categories from tree structure", removedNodes.Count);

            return ValuesResult<ProductTreeDto>.Success(dtoRemovedNodes);
        }, nameof(RemoveProductCategoriesStructure));
    }

    public ValuesResult<ProductTreeDto> DeleteStructure(long productTreeId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Deleting tree structure: TreeId={TreeId}", productTreeId);

            // Validate that the tree node exists
            var existingNode = _productTreeRepository.Get(productTreeId);
            // A missing start node is an error here, although the collector itself returns quietly
            // for missing nodes.
            if (existingNode == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product tree node with ID {productTreeId}");
            }

            // Get all nodes to be deleted (including children recursively)
            var allNodesToDelete = new List<IProductTree>();
            // DeleteStructure relies on the post-order of this list, so the loop below removes
            // leaves first and the start node last.
            CollectTreeNodesForDeletion(productTreeId, allNodesToDelete);

            Logger.LogInformation("Found {Count} tree nodes to delete (including children)", allNodesToDelete.Count);

            // Map to DTOs before deletion
            var dtoDeletedNodes = new List<ProductTreeDto>();

            // Delete all collected nodes
            foreach (var node in allNodesToDelete)
            {
                var nodeDto = Mapper.Map<ProductTreeDto>(node);
                dtoDeletedNodes.Add(nodeDto);

                _productTreeRepository.Delete(node.Id);
                Logger.LogInformation("Deleted tree node: ID={TreeNodeId}, CategoryId={CategoryId}", node.Id, node.ProductCategoryId);
            }

            Logger.LogInformation("Successfully deleted {Count} tree nodes", dtoDeletedNodes.Count);

            return ValuesResult<ProductTreeDto>.Success(dtoDeletedNodes);
        }, nameof(DeleteStructure));
    }

    /// <summary>
    /// Recursively collects all tree nodes that need to be deleted, starting from the specified node.
    /// </summary>
    /// <param name="treeId">The ID of the tree node to start collection from</param>
    /// <param name="result">The list to collect nodes into</param>
    private void CollectTreeNodesForDeletion(long treeId, List<IProductTree> result)
    {
        // A node that does not exist adds nothing. This also covers a child id that the repository
        // lists but can no longer return.
        var node = _productTreeRepository.Get(treeId);
        if (node == null)
        {
            return; // Node doesn't exist, nothing to collect
        }

        // First, recursively collect all children
        var children = _productTreeRepository.GetChildren(treeId);
        // The recursion goes as deep as the tree, with one Get and one GetChildren call for each
        // node.
        foreach (var child in children)
        {
            CollectTreeNodesForDeletion(child.Id, result);
        }

        // Then add the current node (so children are collected first)
        result.Add(node);
    }

    /// <summary>
    /// Maps a ProductCategoryProperty and its corresponding GlobalProperty to ProductCategoryPropertyDto
    /// </summary>
    private ProductCategoryPropertyDto MapToProductCategoryPropertyDto(IProductCategoryProperty categoryProperty, IGlobalProperty globalProperty)
    {
        // Map GlobalProperty to PropertyDto first
        var dtoProperty = Mapper.Map<PropertyDto>(globalProperty);

        // Map to ProductCategoryPropertyDto 
        var dtoCategoryProperty = Mapper.Map<ProductCategoryPropertyDto>(dtoProperty);

        // Map ProductCategoryProperty-specific fields
        dtoCategoryProperty.ProductCategoryId = categoryProperty.ProductCategoryId;
        dtoCategoryProperty.Price = categoryProperty.Price;

        return dtoCategoryProperty;
    }

    public ValueResult<ProductCategoryDto> AddMandatoryProduct(long productCategoryId, long productId, int amount, MandatoryProductType type)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Adding mandatory product {ProductId} to category {CategoryId} with amount {Amount} and type {Type}", productId, productCategoryId, amount, type);
            // Validate that product category exists
            var existingCategory = _productCategoryRepository.Get(productCategoryId);
            if (existingCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            // Validate that product exists
            var existingProduct = _productRepository.Get(productId);
            if (existingProduct == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product with ID {productId}");
            }

            // Validate amount
            if (amount <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Amount must be greater than zero");
            }

            // Check if product is already mandatory for this category
            var existingMandatoryProduct = _mandatoryProductRepository.Get(productCategoryId, productId);
            if (existingMandatoryProduct != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Product {productId} is already mandatory for category {productCategoryId}");
            }

            // Create new mandatory product
            var mandatoryProduct = _mandatoryProductRepository.New();
            mandatoryProduct.ProductCategoryId = productCategoryId;
            mandatoryProduct.ProductId = productId;
            mandatoryProduct.Amount = amount;
            mandatoryProduct.Type = type;

            _mandatoryProductRepository.Update(mandatoryProduct);

            // Return updated category with mandatory products
            var updatedCategory = _productCategoryRepository.Get(productCategoryId);
            if (updatedCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Failed to retrieve updated product category with ID {productCategoryId}");
            }

            var mandatoryProducts = _mandatoryProductRepository.GetByCategory(productCategoryId);
            var dtoData = Mapper.Map<ProductCategoryDto>(updatedCategory);
            // The mandatory list is loaded separately and replaces whatever the category mapping
            // put into MandatoryProducts, so the new entry is included.
            dtoData.MandatoryProducts = Mapper.Map<IEnumerable<MandatoryProductDto>>(mandatoryProducts);

            Logger.LogInformation("Added mandatory product {ProductId} to category {CategoryId}", productId, productCategoryId);

            return ValueResult<ProductCategoryDto>.Success(dtoData);
        }, nameof(AddMandatoryProduct));
    }

    public ValueResult<ProductCategoryDto> RemoveMandatoryProduct(long productCategoryId, long productId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Removing mandatory product {ProductId} from category {CategoryId}", productId, productCategoryId);

            // Validate that product category exists
            var existingCategory = _productCategoryRepository.Get(productCategoryId);
            if (existingCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            // Check if mandatory product exists
            var existingMandatoryProduct = _mandatoryProductRepository.Get(productCategoryId, productId);
            if (existingMandatoryProduct == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product {productId} is not mandatory for category {productCategoryId}");
            }

            // Remove the mandatory product
            _mandatoryProductRepository.Delete(productCategoryId, productId);

            // Return updated category with mandatory products
            var updatedCategory = _productCategoryRepository.Get(productCategoryId);
            if (updatedCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Failed to retrieve updated product category with ID {productCategoryId}");
            }

            var mandatoryProducts = _mandatoryProductRepository.GetByCategory(productCategoryId);
            var dtoData = Mapper.Map<ProductCategoryDto>(updatedCategory);
            // The returned list is read after the delete, so the removed product no longer appears
            // in it.
            dtoData.MandatoryProducts = Mapper.Map<IEnumerable<MandatoryProductDto>>(mandatoryProducts);

            Logger.LogInformation("Removed mandatory product {ProductId} from category {CategoryId}", productId, productCategoryId);

            return ValueResult<ProductCategoryDto>.Success(dtoData);
        }, nameof(RemoveMandatoryProduct));
    }

    public ValueResult<MandatoryProductDto> ModifyMandatoryProduct(MandatoryProductDto dtoMandatoryProduct)
    {
        return Operation(() =>
        {
            // The null-conditionals are needed because this log line runs before the null check
            // below.
            Logger.LogInformation("Modifying mandatory product {ProductId} for category {CategoryId}", dtoMandatoryProduct?.ProductId, dtoMandatoryProduct?.ProductCategoryId);

            // Validate parameters
            if (dtoMandatoryProduct == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "MandatoryProductDto cannot be null");
            }

            // Validate that product category exists
            var existingCategory = _productCategoryRepository.Get(dtoMandatoryProduct.ProductCategoryId);
            if (existingCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {dtoMandatoryProduct.ProductCategoryId}");
            }

            // Validate that product exists
            var existingProduct = _productRepository.Get(dtoMandatoryProduct.ProductId);
            if (existingProduct == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product with ID {dtoMandatoryProduct.ProductId}");
            }

            // Validate amount
            if (dtoMandatoryProduct.Amount <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Amount must be greater than zero");
            }

            // Check if mandatory product exists
            var existingMandatoryProduct = _mandatoryProductRepository.Get(dtoMandatoryProduct.ProductCategoryId, dtoMandatoryProduct.ProductId);
            if (existingMandatoryProduct == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product {dtoMandatoryProduct.ProductId} is not mandatory for category {dtoMandatoryProduct.ProductCategoryId}");
            }

            // Update the mandatory product
            existingMandatoryProduct.Amount = dtoMandatoryProduct.Amount;
            existingMandatoryProduct.Type = dtoMandatoryProduct.Type;

            _mandatoryProductRepository.Update(existingMandatoryProduct);

            // Return updated mandatory product
            var updatedMandatoryProduct = _mandatoryProductRepository.Get(dtoMandatoryProduct.ProductCategoryId, dtoMandatoryProduct.ProductId);
            if (updatedMandatoryProduct == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Failed to retrieve updated mandatory product {dtoMandatoryProduct.ProductId} for category {dtoMandatoryProduct.ProductCategoryId}");
            }

            var dtoModifiedProduct = Mapper.Map<MandatoryProductDto>(updatedMandatoryProduct);

            Logger.LogInformation("Modified mandatory product {ProductId} for category {CategoryId}", 
                dtoMandatoryProduct.ProductId, dtoMandatoryProduct.ProductCategoryId);

            return ValueResult<MandatoryProductDto>.Success(dtoModifiedProduct);
        }, nameof(ModifyMandatoryProduct));
    }
}
