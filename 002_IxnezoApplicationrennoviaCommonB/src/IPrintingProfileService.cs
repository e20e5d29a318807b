/*
 * Contract for printing profile maintenance, in the same shape as the print job service:
 * single-profile create and modify, id-set delete, paged lookup by id, plus a parameterless lookup
 * of the default profile.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Creates, modifies, deletes and queries printing profiles.
/// </summary>
public interface IPrintingProfileService : IService, IDisposable
{
    IValueResult<PrintingProfileDto> Create(PrintingProfileDto dto);
    IValueResult<PrintingProfileDto> Modify(PrintingProfileDto dto);
    IValuesResult<PrintingProfileDto> Delete(IEnumerable<long> ids);
    IValuesResult<PrintingProfileDto> GetById(IEnumerable<long> ids, Paging paging);
    IValueResult<PrintingProfileDto> GetDefault();
}
