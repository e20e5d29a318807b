#nullable enable
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

/// <summary>
/// Service for managing product-related operations.
/// </summary>
public class ProductService : BaseService, IProductService
{
    private readonly IProductRepository _productRepository;
    private readonly IProductCategoryRepository _productCategoryRepository;
    private readonly IProductCategoryPropertyRepository _productCategoryPropertyRepository;
    private readonly IGlobalPropertyRepository _globalPropertyRepository;

    private readonly TinyHash _tinyHash;

    /// <summary>
    /// Initializes a new instance of the ProductService class.
    /// </summary>
    /// <param name="logger">Logger instance for logging.</param>
    /// <param name="productRepository">Repository for product operations.</param>
    /// <param name="productCategoryRepository">Repository for product category operations.</param>
    /// <param name="productCategoryPropertyRepository">Repository for product category property operations.</param>
    /// <param name="globalPropertyRepository">Repository for global property operations.</param>
    /// <param name="mapper">AutoMapper instance for object mapping.</param>
    /// <param name="option">Application options.</param>
    public ProductService(
        ILogger<ProductService> logger,
        IProductRepository productRepository,
        IProductCategoryRepository productCategoryRepository,
        IProductCategoryPropertyRepository productCategoryPropertyRepository,
        IGlobalPropertyRepository globalPropertyRepository,
        IMapper mapper,
        IOption option)
        : base(logger, mapper, option)
    {
        _productRepository = productRepository ?? throw
            new ArgumentNullException(nameof(productRepository));
        _productCategoryRepository = productCategoryRepository ?? throw
            new ArgumentNullException(nameof(productCategoryRepository));
        _productCategoryPropertyRepository = productCategoryPropertyRepository ?? throw
            new ArgumentNullException(nameof(productCategoryPropertyRepository));
        _globalPropertyRepository = globalPropertyRepository ?? throw
            new ArgumentNullException(nameof(globalPropertyRepository));

        _tinyHash = new TinyHash();
    }

    /// <summary>
    /// Creates a product based on product DTO.
    /// Price is taken from the category property if not provided.
    /// </summary>
    public ValueResult<ProductDto> Create(ProductDto dtoProduct)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Creating new product: Name={Name}, Code={Code}, SKU={SKU}",
                dtoProduct?.Name, dtoProduct?.Code, dtoProduct?.SKU);

            if (dtoProduct == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Product DTO cannot be null");
            }

            // Ids are store-assigned, so a non-default Id means the caller is trying to create a
            // row that already exists or reuse an identity.
            if (dtoProduct.Id != default(long))
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Product Id must be default for new products");
            }

            if (string.IsNullOrWhiteSpace(dtoProduct.Name))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Product Name");
            }

            if (string.IsNullOrWhiteSpace(dtoProduct.Code))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Product Code");
            }

            if (dtoProduct.ThumbMediaId == 0)
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "ThumbMediaId");
            }

            // SKU is optional here. A blank SKU skips the uniqueness check, and only a non-blank
            // one must be unused.
            if (!string.IsNullOrWhiteSpace(dtoProduct.SKU))
            {
                var existingBySKU = _productRepository.GetBySKU(dtoProduct.SKU, false);
                if (existingBySKU != null)
                {
                    throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Product with SKU '{dtoProduct.SKU}'");
                }
            }

            // Code is always checked for uniqueness because it is required above.
            var existingByCode = _productRepository.GetByCode(dtoProduct.Code, false);
            if (existingByCode != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Product with code '{dtoProduct.Code}'");
            }

            // This is the same instance as the incoming DTO, not a copy, so setting the price
            // below also changes the caller's object.
            var dtoProductForCreation = dtoProduct;

            // The category-property price is copied only when the price is exactly zero and both
            // the category and origin property are set. Zero therefore means "not provided", so a
            // product cannot be created with an explicit price of zero while both ids are present.
            if (dtoProduct.Price == decimal.Zero && dtoProduct.ProductCategoryId.HasValue)
            {
                if (dtoProduct.OriginPropertyId.HasValue)
                {
                    var itemPrice = _productCategoryPropertyRepository.Get(
                        dtoProduct.OriginPropertyId.Value,
                        dtoProduct.ProductCategoryId.Value,
                        false);
                    if (itemPrice != null)
                    {
                        dtoProductForCreation.Price = itemPrice.Price;
                        Logger.LogInformation("Copied price from ProductCategoryProperty: {Price}", itemPrice.Price);
                    }
                }
            }

            IProduct product = _productRepository.New();
            // Mapping onto the instance from New() lets the repository control defaults before the
            // DTO values are applied. Update then persists it, after which product.Id holds the
            // stored key.
            Mapper.Map(dtoProductForCreation, product);
            _productRepository.Update(product);

            var newDto = Mapper.Map<ProductDto>(product);

            Logger.LogInformation("Product created successfully: ID={ProductId}, Code={Code}",
                product.Id, product.Code);

            return ValueResult<ProductDto>.Success(newDto);
        }, nameof(Create));
    }

    /// <summary>
    /// Creates product(s) based on product category. If GlobalPropertyId is provided, creates
    /// one product for that category+property combination. Otherwise creates products for all
    /// category-property combinations.
    /// </summary>
    public ValuesResult<ProductDto> CreateByCategory(
        long productCategoryId,
        long mediaThumbId,
        string? name = null,
        long? globalPropertyId = null)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Creating product(s) by category: CategoryId={CategoryId}, PropertyId={PropertyId}",
                productCategoryId, globalPropertyId);

            var productCategory = _productCategoryRepository.Get(productCategoryId);
            if (productCategory == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product category with ID {productCategoryId}");
            }

            var createdProducts = new List<IProduct>();
            var globalPropertiesToCreate = new List<IGlobalProperty>();

            if (globalPropertyId.HasValue)
            {
                var globalProperty = _globalPropertyRepository.Get(globalPropertyId.Value);
                if (globalProperty == null)
                {
                    throw new CodeException(ErrorCodes.Data.DataNotFound, $"Global property with ID {globalPropertyId.Value}");
                }

                // When the property has children, only the children linked to this category become
                // products, and the parent itself is never created. If none of the children are
                // linked, nothing is added and the fallback below produces a single property-less
                // product.
                var allDescendants = _globalPropertyRepository.GetChildren(globalPropertyId.Value, false)
                    .ToList();

                if (allDescendants.Any())
                {
                    foreach (var descendant in allDescendants)
                    {
                        if (_productCategoryPropertyRepository.Get(descendant.Id, productCategoryId, false) != null)
                        {
                            globalPropertiesToCreate.Add(descendant);
                        }
                    }
                }
                else
                {
                    // Both branches apply the same test. A childless property becomes a product
                    // only if it is linked to this category, whether or not it has a parent.
                    if (globalProperty.ParentPropertyId == null)
                    {
                        if (_productCategoryPropertyRepository.Get(globalPropertyId.Value, productCategoryId, false) != null)
                        {
                            globalPropertiesToCreate.Add(globalProperty);
                        }
                    }
                    else
                    {
                        if (_productCategoryPropertyRepository.Get(globalPropertyId.Value, productCategoryId, false) != null)
                        {
                            globalPropertiesToCreate.Add(globalProperty);
                        }
                    }
                }
            }
            else
            {
                // Without a property id, every property linked to the category gets a product.
                // Links whose global property no longer resolves are silently skipped.
                var categoryProperties = _productCategoryPropertyRepository.GetByCategory(productCategoryId, false);
                foreach (var categoryProperty in categoryProperties)
                {
                    var globalProp = _globalPropertyRepository.Get(categoryProperty.GlobalPropertyId);
                    if (globalProp != null)
                    {
                        globalPropertiesToCreate.Add(globalProp);
                    }
                }
            }

            // An empty selection still creates exactly one product, with no origin property and a
            // price of zero. As a result, this method always returns at least one product.
            if (globalPropertiesToCreate.Any())
            {
                foreach (var globalProp in globalPropertiesToCreate)
                {
                    var product = CreateProductForCategoryAndProperty(productCategory, globalProp, mediaThumbId, name);
                    createdProducts.Add(product);
                }
            }
            else
            {
                // This path is also reached when a given property id exists but is not linked to
                // the category.
                var product = CreateProductForCategoryAndProperty(productCategory, null, mediaThumbId, name);
                createdProducts.Add(product);
            }

            var dtos = Mapper.Map<IEnumerable<ProductDto>>(createdProducts);

            Logger.LogInformation("Created {Count} product(s) for category {CategoryId}",
                createdProducts.Count, productCategoryId);

            return ValuesResult<ProductDto>.Success(dtos);
        }, nameof(CreateByCategory));
    }

    /// <summary>
    /// Modifies an existing product based on product DTO.
    /// </summary>
    public ValueResult<ProductDto> Modify(ProductDto dtoProduct)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Modifying product with ID: {ProductId}", dtoProduct?.Id);

            if (dtoProduct == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Product DTO cannot be null");
            }

            var existingProduct = _productRepository.Get(dtoProduct.Id);
            if (existingProduct == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Product with ID {dtoProduct.Id}");
            }

            if (string.IsNullOrWhiteSpace(dtoProduct.Name))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Product Name");
            }

            if (string.IsNullOrWhiteSpace(dtoProduct.Code))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Product Code");
            }

            // Uniqueness is re-checked only when the value actually changes, so saving an
            // unchanged code or SKU never collides with the product itself.
            if (existingProduct.Code != dtoProduct.Code)
            {
                var existingByCode = _productRepository.GetByCode(dtoProduct.Code, false);
                if (existingByCode != null && existingByCode.Id != dtoProduct.Id)
                {
                    throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Product with code '{dtoProduct.Code}'");
                }
            }

            // A blank SKU is not checked here, and whatever the mapper does with it is written
            // as-is.
            if (!string.IsNullOrWhiteSpace(dtoProduct.SKU) && existingProduct.SKU != dtoProduct.SKU)
            {
                var existingBySKU = _productRepository.GetBySKU(dtoProduct.SKU, false);
                if (existingBySKU != null && existingBySKU.Id != dtoProduct.Id)
                    {
                        throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Product with SKU '{dtoProduct.SKU}'");
                    }
            }

            Mapper.Map(dtoProduct, existingProduct);
            // Set after mapping so that a Changed value coming from the DTO cannot override the
            // modification time.
            existingProduct.Changed = DateTime.UtcNow;
            _productRepository.Update(existingProduct);

            var updatedDto = Mapper.Map<ProductDto>(existingProduct);

            Logger.LogInformation("Product modified successfully: ID={ProductId}", updatedDto.Id);

            return ValueResult<ProductDto>.Success(updatedDto);
        }, nameof(Modify));
    }

    /// <summary>
    /// Deletes product(s) and optionally deletes related variants.
    /// </summary>
    public ValuesResult<ProductDto> Delete(IEnumerable<long> productIds, bool deleteRelated = true)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Deleting products: IDs={ProductIds}, DeleteRelated={DeleteRelated}",
                string.Join(", ", productIds ?? Enumerable.Empty<long>()), deleteRelated);

            // Null or empty input is a successful no-op rather than an error.
            if (productIds == null || !productIds.Any())
            {
                return ValuesResult<ProductDto>.Success(Enumerable.Empty<ProductDto>());
            }

            var deletedDtos = new List<ProductDto>();

            // Missing ids are logged and skipped, so one bad id does not abort the rest. Duplicate
            // ids are looked up again and then skipped as not found.
            foreach (var productId in productIds)
            {
                var product = _productRepository.Get(productId);
                if (product == null)
                {
                    Logger.LogWarning("Product with ID {ProductId} not found, skipping", productId);
                    continue;
                }

                if (deleteRelated)
                {
                    // Variants are removed before their parent, so the parent row is not deleted
                    // while rows still point to it. Each variant is mapped to a DTO before
                    // deletion so the result can still describe it.
                    var variants = _productRepository.GetVariants(productId, false);

                    foreach (var variant in variants)
                    {
                        var variantDto = Mapper.Map<ProductDto>(variant);
                        deletedDtos.Add(variantDto);

                        _productRepository.Delete(variant.Id);
                        Logger.LogInformation("Deleted variant product: ID={VariantId}", variant.Id);
                    }
                }

                // The returned list holds the variants first and then the product, for each id in
                // input order. Its count therefore exceeds the number of ids whenever variants
                // exist.
                var dto = Mapper.Map<ProductDto>(product);
                deletedDtos.Add(dto);

                _productRepository.Delete(productId);
                Logger.LogInformation("Product deleted: ID={ProductId}", productId);
            }

            Logger.LogInformation("Successfully deleted {Count} product(s) in total", deletedDtos.Count);

            return ValuesResult<ProductDto>.Success(deletedDtos);
        }, nameof(Delete));
    }

    /// <summary>
    /// Gets products by IDs with paging.
    /// </summary>
    public ValuesResult<ProductDto> GetById(IEnumerable<long> productIds, Paging paging)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting products by IDs: {ProductIds}, Paging: {Paging}",
                string.Join(", ", productIds ?? Enumerable.Empty<long>()), paging);

            if (paging == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");
            }

            // Paging is validated before the empty-id shortcut, so a null paging fails even when
            // there are no ids to fetch.
            if (productIds == null || !productIds.Any())
            {
                return ValuesResult<ProductDto>.Success(Enumerable.Empty<ProductDto>());
            }

            var products = _productRepository.GetMore(productIds, paging, false);

            var productDtos = Mapper.Map<IEnumerable<ProductDto>>(products);

            Logger.LogInformation("Found {Count} product(s)", productDtos.Count());

            return ValuesResult<ProductDto>.Success(productDtos);
        }, nameof(GetById));
    }

    /// <summary>
    /// Gets products by filter criteria with paging.
    /// </summary>
    public ValuesResult<ProductDto> GetByFilter(ProductFilterDto dtoFilterProduct, Paging paging)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting products by filter, Paging: {Paging}", paging);

            if (dtoFilterProduct == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Filter cannot be null");
            }

            if (paging == null)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");
            }

            // Paging is applied by the repository when the query is created, and the filters are
            // added afterwards. Whether the page is cut before or after filtering depends on how
            // the repository composes the query.
            var query = _productRepository.Query(paging, false);

            if (!string.IsNullOrWhiteSpace(dtoFilterProduct.SKUContains))
            {
                // The null guards keep nullable columns out of Contains. Whether matching is
                // case-sensitive depends on the database collation, because the expression is
                // translated by Entity Framework Core.
                query = query.Where(p => p.SKU != null && p.SKU.Contains(dtoFilterProduct.SKUContains));
            }

            if (!string.IsNullOrWhiteSpace(dtoFilterProduct.NameContains))
            {
                query = query.Where(p => p.Name.Contains(dtoFilterProduct.NameContains));
            }

            if (!string.IsNullOrWhiteSpace(dtoFilterProduct.DescriptionContains))
            {
                query = query.Where(p => p.Description != null && p.Description.Contains(dtoFilterProduct.DescriptionContains));
            }

            if (!string.IsNullOrWhiteSpace(dtoFilterProduct.Code))
            {
                // Code is matched exactly, unlike the other text filters, which match substrings.
                query = query.Where(p => p.Code == dtoFilterProduct.Code);
            }

            if (dtoFilterProduct.ProductCategoryId.HasValue)
            {
                query = query.Where(p => p.ProductCategoryId == dtoFilterProduct.ProductCategoryId.Value);
            }

            if (dtoFilterProduct.OriginPropertyId.HasValue)
            {
                query = query.Where(p => p.OriginPropertyId == dtoFilterProduct.OriginPropertyId.Value);
            }

            // The query runs here, so the count and mapping below work on materialised rows and
            // not on repeated queries.
            var products = query.ToList();
            var productDtos = Mapper.Map<IEnumerable<ProductDto>>(products);

            Logger.LogInformation("Found {Count} product(s) matching filter", productDtos.Count());

            return ValuesResult<ProductDto>.Success(productDtos);
        }, nameof(GetByFilter));
    }

    #region Private Methods

    /// <summary>
    /// Creates a product for a specific category and property combination.
    /// </summary>
    private IProduct CreateProductForCategoryAndProperty(
        IProductCategory category,
        IGlobalProperty? property,
        long mediaThumbId,
        string? name)
    {
        string presuffix = category.SKUPrefix ?? "";
        string postsuffix = category.SKUPostfix ?? "";
        // The SKU is the category prefix, then a random part, then the category postfix. A null
        // prefix or postfix adds nothing. The loop retries with a new random part until no stored
        // product has that SKU.
        string randomPart = _tinyHash.NewId();
        string sku = presuffix + randomPart + postsuffix;

        // The check and the later insert are separate calls. Two concurrent creations can still
        // pick the same SKU or code unless the store enforces uniqueness.
        while (_productRepository.GetBySKU(sku, false) != null)
        {
            randomPart = _tinyHash.NewId();
            sku = presuffix + randomPart + postsuffix;
            Logger.LogWarning("SKU collision detected, regenerating: {SKU}", sku);
        }

        // A given name applies to every product of a batch, so products with the same name are
        // told apart only by the numbered codes below.
        string productName = name;
        if (string.IsNullOrWhiteSpace(productName))
        {
            productName = property != null
                ? $"{category.Name} - {property.Name}"
                : category.Name;
        }

        string code = GenerateSlugFromName(productName);
        string originalCode = code;
        int counter = 1;
        // Collisions append -1, -2, ... to the base slug, not to the last attempt. For example,
        // "cards-red" becomes "cards-red-1" and then "cards-red-2". Each attempt costs one
        // repository lookup.
        while (_productRepository.GetByCode(code, false) != null)
        {
            code = $"{originalCode}-{counter}";
            counter++;
            Logger.LogWarning("Code collision detected, regenerating: {Code}", code);
        }

        // The price stays zero for a property-less product or when the category-property link is
        // missing.
        decimal price = 0;
        if (property != null)
        {
            var itemPrice = _productCategoryPropertyRepository.Get(property.Id, category.Id, false);
            if (itemPrice != null)
            {
                price = itemPrice.Price;
                Logger.LogInformation("Using price from ProductCategoryProperty: {Price}", price);
            }
        }

        IProduct product = _productRepository.New();
        product.Name = productName;
        product.Code = code;
        product.SKU = sku;
        product.Price = price;
        product.ProductCategoryId = category.Id;
        product.OriginPropertyId = property?.Id;
        product.ThumbMediaId = mediaThumbId;

        _productRepository.Update(product);

            Logger.LogInformation("Created product: ID={ProductId}, Name={Name}, SKU={SKU}, Code={Code}",
            product.Id, product.Name, product.SKU, product.Code);

        return product;
    }

    /// <summary>
    /// Generates a slug from product name.
    /// </summary>
    private string GenerateSlugFromName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return "product";
        }

        // Spaces and underscores become hyphens before the character filter, so they act as word
        // separators instead of being dropped.
        var code = name.ToLowerInvariant()
            .Replace(" ", "-")
            .Replace("_", "-");

        // char.IsLetterOrDigit accepts Unicode letters, so non-Latin names keep their letters in
        // the slug.
        code = new string(code.Where(c => char.IsLetterOrDigit(c) || c == '-').ToArray());

        // Runs of hyphens collapse to one, and the trim removes them at the ends. For example, "A
        // _B!" becomes "a-b".
        while (code.Contains("--"))
        {
            code = code.Replace("--", "-");
        }

        code = code.Trim('-');

        // A name made only of removed characters, such as "!!!", falls back to "product", and the
        // collision loop then numbers it.
        return string.IsNullOrWhiteSpace(code) ? "product" : code;
    }

    #endregion
}
