/*
 * Names one level of the staging folder tree by a string key. Because it is a record, two segments
 * are equal when their keys match ordinally. The constructor accepts any string, so only the four
 * constants below give the canonical spellings.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos
{
    /// <summary>
    /// One tier of the sync aggregation tree. <see cref="Key"/> must be one of
    /// the canonical string constants below; the flat domain LUT maps them to
    /// SortOrder values 1..4.
    ///
    /// Usage:
    ///   new[]
    ///   {
    ///       new AggregationSegment(AggregationSegment.ProductCategoryParent),
    ///       new AggregationSegment(AggregationSegment.ProductCategory),
    ///       new AggregationSegment(AggregationSegment.Order),
    ///       new AggregationSegment(AggregationSegment.Format),
    ///   }
    /// </summary>
    public sealed record AggregationSegment(string Key)
    {
        public const string ProductCategoryParent = "ProductCategoryParent";
        public const string ProductCategory = "ProductCategory";
        public const string Order = "Order";
        public const string Format = "Format";
    }
}
