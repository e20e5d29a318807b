using AutoMapper;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Mapping
{
    /// <summary>
    /// Extension methods for ProductCategoryProperty and ProductCategoryPropertyDto mapping.
    /// </summary>
    public static class ProductCategoryPropertyMappingExtensions
    {
        /// <summary>
        /// Maps ProductCategoryProperty + GlobalProperty to ProductCategoryPropertyDto.
        /// </summary>
        public static ProductCategoryPropertyDto MapToDto(this IMapper mapper, ProductCategoryProperty productCategoryProperty, GlobalProperty globalProperty)
        {
            // The shared property fields come from the mapped GlobalProperty, so they follow that
            // map's rules rather than the raw entity.
            var parentDto = mapper.Map<PropertyDto>(globalProperty);
            // Only ProductCategoryId and Price come from the category-specific row; every other
            // field comes from the global property.
            var dto = new ProductCategoryPropertyDto
            {
                Id = parentDto.Id,
                Name = parentDto.Name,
                Code = parentDto.Code,
                Description = parentDto.Description,
                ParentPropertyId = parentDto.ParentPropertyId,
                Created = parentDto.Created,
                Changed = parentDto.Changed,
                ExtRef = parentDto.ExtRef,
                LastSynced = parentDto.LastSynced,
                SyncStateId = parentDto.SyncStateId,
                SyncVersion = parentDto.SyncVersion,
                ProductCategoryId = productCategoryProperty.ProductCategoryId,
                Price = productCategoryProperty.Price
            };
            return dto;
        }

        /// <summary>
        /// Maps ProductCategoryPropertyDto to (GlobalProperty, ProductCategoryProperty) for DB save.
        /// </summary>
        public static (GlobalProperty globalProperty, ProductCategoryProperty productCategoryProperty) MapFromDto(this IMapper mapper, ProductCategoryPropertyDto dto)
        {
            // Both entities are mapped from the same DTO, so fields they share get identical
            // values; the caller saves both rows.
            var global = mapper.Map<GlobalProperty>(dto);
            var product = mapper.Map<ProductCategoryProperty>(dto);
            return (global, product);
        }
    }
}
