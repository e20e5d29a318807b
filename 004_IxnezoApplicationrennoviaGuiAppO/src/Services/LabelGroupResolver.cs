using System;
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services
{
    /// <summary>
    /// Splits chart label rows into display groups by product category or by parent
    /// category (the level above it in the product tree). Resolution of a category's
    /// parent walks ProductTree (CategoryA -> its parent tree node -> that node’s category).
    /// </summary>
    public class LabelGroupResolver
    {
        private readonly IProductTreeRepository _treeRepo;
        private readonly IProductCategoryRepository _categoryRepo;

        public LabelGroupResolver(IProductTreeRepository treeRepo, IProductCategoryRepository categoryRepo)
        {
            _treeRepo = treeRepo ?? throw new ArgumentNullException(nameof(treeRepo));
            _categoryRepo = categoryRepo ?? throw new ArgumentNullException(nameof(categoryRepo));
        }

        /// <summary>Group rows for display. Empty input -> empty list.</summary>
        public IReadOnlyList<LabelGroup> Group(IReadOnlyList<LabelRowDto> rows, LabelGroupMode mode)
        {
            if (rows is null) throw new ArgumentNullException(nameof(rows));
            if (rows.Count == 0) return Array.Empty<LabelGroup>();

            // AllInOne returns one group with empty category and parent names that holds every
            // row in input order.
            if (mode == LabelGroupMode.AllInOne)
                return new[] { new LabelGroup(string.Empty, string.Empty, rows) };

            if (mode == LabelGroupMode.ByProductCategory)
            {
                // Null categories group with empty ones, and keys ignore case, so "Mugs" and
                // "mugs" share a group whose key is the first spelling seen.
                return rows
                    .GroupBy(r => r.ProdCat ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                    .Select(g => new LabelGroup(g.Key, ResolveParent(g.Key), g.ToArray()))
                    .OrderBy(g => g.CategoryName, StringComparer.OrdinalIgnoreCase)
                    .ToArray();
            }

            // ByParentCategory: resolve each distinct category's parent once, then group.
            var parentByCat = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Each distinct category is resolved once, so repository lookups scale with category
            // count rather than row count.
            foreach (var cat in rows.Select(r => r.ProdCat ?? string.Empty).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // The indexer overwrites the value ResolveParent already stored through TryAdd, so
                // both writes leave the same result.
                parentByCat[cat] = ResolveParent(cat, parentByCat);
            }

            // Rows whose category has no known parent, including blank categories, all fall into
            // one group keyed by the empty string, which sorts first.
            return rows
                .GroupBy(r => parentByCat.TryGetValue(r.ProdCat ?? string.Empty, out var p) ? p : string.Empty,
                         StringComparer.OrdinalIgnoreCase)
                .Select(g => new LabelGroup(string.Empty, g.Key, g.ToArray()))
                .OrderBy(g => g.ParentName, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Name of the category one level above <paramref name="categoryName"/> in the product tree,
        /// or empty when there is no parent (top-level category) or the category is unknown.
        /// Optional <paramref name="parentCache"/> avoids re-resolving the same category.
        /// </summary>
        public string ResolveParent(string categoryName, IDictionary<string, string> parentCache = null)
        {
            // Blank names short-circuit before the cache, so they are never stored and never reach
            // the repositories.
            if (string.IsNullOrWhiteSpace(categoryName)) return string.Empty;

            if (parentCache is not null && parentCache.TryGetValue(categoryName, out var cached))
                return cached;

            string resolved = ResolveParentCore(categoryName);

            // Misses are cached as empty too, so an unknown category is looked up only once per
            // cache.
            parentCache?.TryAdd(categoryName, resolved);

            return resolved;
        }

        /// <summary>
        /// Every call loads the whole category list and filters it in memory, so callers should
        /// pass a cache when resolving many names.
        /// </summary>
        private string ResolveParentCore(string categoryName)
        {
            // Find the category by name.
            var category = _categoryRepo
                .Query(new Paging(0, int.MaxValue), true)
                .ToList()
                .FirstOrDefault(c => string.Equals(c.Name, categoryName, StringComparison.OrdinalIgnoreCase));

            if (category is null) return string.Empty;

            // Its tree node -> parent tree node -> that node's category name.
            var tree = _treeRepo.GetByCategory(category.Id, true);
            // A missing tree node and a root node both yield empty, so a top-level category and an
            // unknown one look the same to callers.
            if (tree?.ParentProductTreeId is null) return string.Empty;

            var parentTree = _treeRepo
                .GetMore(new[] { tree.ParentProductTreeId.Value }, new Paging(0, 1), true)
                .FirstOrDefault();

            if (parentTree is null) return string.Empty;

            var parentCategory = _categoryRepo.Get(parentTree.ProductCategoryId);
            return parentCategory?.Name ?? string.Empty;
        }
    }
}
