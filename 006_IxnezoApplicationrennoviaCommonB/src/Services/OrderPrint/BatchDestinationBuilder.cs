/*
 * Builds the destination path of one staged copy: the output root, then one folder per enabled
 * aggregation segment in the order given, then the RAW file name. A segment whose value is empty,
 * such as the parent of a top-level category, adds no folder. Printed items get one file per
 * ordered copy (stem_ordinal); digital photos and digital data formats are delivered once, so
 * every copy of them maps to the same file.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;

/// <summary>
/// Maps a batch-stage request row and copy ordinal onto its path under the output root.
/// </summary>
public class BatchDestinationBuilder
{
    private readonly IReadOnlyList<string>       _digitalPhotoCategoryNames;
    private readonly IProductTreeRepository      _treeRepo;
    private readonly IProductCategoryRepository  _categoryRepo;
    private readonly IReadOnlyList<string>       _digitalDataFormatNames;

    /// <summary>Constructs the builder.</summary>
    public BatchDestinationBuilder(
        IReadOnlyList<string>       digitalPhotoCategoryNames,
        IProductTreeRepository      treeRepo,
        IProductCategoryRepository  categoryRepo,
        IReadOnlyList<string>       digitalDataFormatNames)
    {
        _digitalPhotoCategoryNames = digitalPhotoCategoryNames ?? Array.Empty<string>();
        _treeRepo                  = treeRepo     ?? throw new ArgumentNullException(nameof(treeRepo));
        _categoryRepo              = categoryRepo ?? throw new ArgumentNullException(nameof(categoryRepo));
        _digitalDataFormatNames    = digitalDataFormatNames ?? Array.Empty<string>();
    }

    /// <summary>
    /// Destination of copy <paramref name="ordinal"/> (1-based) of <paramref name="row"/>.
    /// A null <paramref name="segments"/> puts every file straight into the output root.
    /// </summary>
    public string Build(string outputRoot, BatchStageRequestRowDto row, int ordinal, IReadOnlyList<AggregationSegment>? segments)
    {
        var parts = new List<string> { outputRoot };
        foreach (var segment in segments ?? Array.Empty<AggregationSegment>())
        {
            string? value = segment.Key switch
            {
                AggregationSegment.ProductCategoryParent => ResolveParentName(row.ProductCategoryId),
                AggregationSegment.ProductCategory       => row.ProductCategoryName,
                AggregationSegment.Order                 => row.OrderNumber,
                AggregationSegment.Format                => row.Variant,
                _                                        => null,
            };
            if (!string.IsNullOrWhiteSpace(value))
            {
                parts.Add(SanitizeFolderName(value));
            }
        }

        var stem = Path.GetFileNameWithoutExtension(row.SourceRawPath);
        var ext  = Path.GetExtension(row.SourceRawPath);
        parts.Add(row.Quantity <= 1 || IsDigital(row) ? stem + ext : $"{stem}_{ordinal}{ext}");
        return Path.Combine(parts.ToArray());
    }

    private bool IsDigital(BatchStageRequestRowDto row)
        => _digitalPhotoCategoryNames.Contains(row.ProductCategoryName, StringComparer.OrdinalIgnoreCase)
        || _digitalDataFormatNames.Contains(row.Variant, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Name of the category one level above the row's category in the product tree, or null for
    /// a top-level or unknown category.
    /// </summary>
    private string? ResolveParentName(long? categoryId)
    {
        if (categoryId is not long id) return null;

        var node = _treeRepo.GetByCategory(id, includeTransient: true);
        if (node?.ParentProductTreeId is not long parentNodeId) return null;

        var parentNode = _treeRepo.Get(parentNodeId);
        return parentNode is null ? null : _categoryRepo.Get(parentNode.ProductCategoryId)?.Name;
    }

    private static string SanitizeFolderName(string value)
    {
        var invalid = Path.GetInvalidFileNameChars();
        return new string(value.Trim().Select(c => invalid.Contains(c) ? '_' : c).ToArray());
    }
}
