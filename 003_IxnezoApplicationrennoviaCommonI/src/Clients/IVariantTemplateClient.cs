using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>
/// Client for a category's variant template, keyed by its shop category id; DryRunAsync yields the
/// plan token that CommitAsync takes.
/// </summary>
public interface IVariantTemplateClient
{
    Task<IValuesResult<VariantTemplateRowDto>> GetAsync(long categoryWpId, CancellationToken ct = default);

    Task<IValueResult<VariantTemplateReplaceResultDto>> ReplaceAsync(
        long categoryWpId,
        IEnumerable<VariantTemplateRowDto> items,
        CancellationToken ct = default
    );

    Task<IValueResult<VariantTemplateDryRunDto>> DryRunAsync(
        long categoryWpId,
        CancellationToken ct = default
    );

    /// <summary>
    /// A null productExtRefs passes no product filter to the commit.
    /// </summary>
    Task<IValueResult<VariantTemplateCommitDto>> CommitAsync(
        long categoryWpId,
        string planToken,
        IEnumerable<string>? productExtRefs = null,
        CancellationToken ct = default
    );
}
