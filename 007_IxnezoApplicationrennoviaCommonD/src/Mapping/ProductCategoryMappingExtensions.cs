using AutoMapper;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Common.Data.Mapping
{
    /// <summary>
    /// Extension methods that build a ProductCategoryDto and attach its mandatory products in one
    /// step.
    /// </summary>
    public static class ProductCategoryMappingExtensions
    {
        /// <summary>
        /// Always overwrites MandatoryProducts with the mapped collection, even when the source
        /// sequence is empty.
        /// </summary>
        public static ProductCategoryDto MapToDto(this IMapper mapper, ProductCategory productCategory, IEnumerable<MandatoryProduct> mandatoryProducts)
        {
            var result = mapper.Map<ProductCategoryDto>(productCategory);
            result.MandatoryProducts = mapper.Map<IEnumerable<MandatoryProductDto>>(mandatoryProducts);
            return result;
        }

        /// <summary>
        /// With no mandatory products passed, MandatoryProducts keeps whatever the configured map
        /// produced for the category.
        /// </summary>
        public static ProductCategoryDto MapToDtoWithMandatoryProducts(this IMapper mapper, ProductCategory productCategory, IEnumerable<MandatoryProduct>? mandatoryProducts = null)
        {
            var result = mapper.Map<ProductCategoryDto>(productCategory);
            if (mandatoryProducts is not null)
                result.MandatoryProducts = mapper.Map<IEnumerable<MandatoryProductDto>>(mandatoryProducts);
            return result;
        }
    }
}
