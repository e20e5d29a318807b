using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients
{
    /// <summary>
    /// REST-based client for the product-category variant template endpoints.
    /// </summary>
    public class VariantTemplateClient : BaseRestClient, IVariantTemplateClient
    {
        /// <summary>
        /// All four operations address a category by its numeric id, which is written into the
        /// route as-is.
        /// </summary>
        public VariantTemplateClient(
            HttpClient httpClient,
            JsonSerializerOptions jsonOptions,
            IRetryPolicy retryPolicy,
            ILogger<VariantTemplateClient> logger)
            : base(httpClient, jsonOptions, retryPolicy, logger)
        {
        }

        /// <inheritdoc />
        public Task<IValuesResult<VariantTemplateRowDto>> GetAsync(long categoryWpId, CancellationToken ct = default)
            => GetListAsync<VariantTemplateRowDto>($"product-categories/{categoryWpId}/variant-template", ct);

        /// <inheritdoc />
        public Task<IValueResult<VariantTemplateReplaceResultDto>> ReplaceAsync(
            long categoryWpId,
            IEnumerable<VariantTemplateRowDto> items,
            CancellationToken ct = default)
        {
            // The items are copied into a list here, so a lazy sequence is enumerated once, before
            // the request is sent, and the request holds a fixed snapshot of the rows.
            var request = new VariantTemplateReplaceRequestDto { Items = items.ToList() };
            return PutAsync<VariantTemplateReplaceResultDto, VariantTemplateReplaceRequestDto>(
                $"product-categories/{categoryWpId}/variant-template", request, ct);
        }

        /// <inheritdoc />
        public Task<IValueResult<VariantTemplateDryRunDto>> DryRunAsync(long categoryWpId, CancellationToken ct = default)
        {
            // The dry run and the commit post to the same apply endpoint; only the Commit flag and
            // the plan token tell them apart.
            var request = new VariantTemplateApplyRequestDto { Commit = false };
            return PostAsync<VariantTemplateDryRunDto, VariantTemplateApplyRequestDto>(
                $"product-categories/{categoryWpId}/variant-template/apply", request, ct);
        }

        /// <inheritdoc />
        public Task<IValueResult<VariantTemplateCommitDto>> CommitAsync(
            long categoryWpId,
            string planToken,
            IEnumerable<string>? productExtRefs = null,
            CancellationToken ct = default)
        {
            // The plan token passes through as given. Product references are sent as null when
            // none are supplied, and as a list copy otherwise.
            var request = new VariantTemplateApplyRequestDto
            {
                Commit = true,
                PlanToken = planToken,
                ProductExtRefs = productExtRefs?.ToList(),
            };
            return PostAsync<VariantTemplateCommitDto, VariantTemplateApplyRequestDto>(
                $"product-categories/{categoryWpId}/variant-template/apply", request, ct);
        }
    }
}
