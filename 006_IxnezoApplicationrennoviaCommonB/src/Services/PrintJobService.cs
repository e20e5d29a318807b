using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

public class PrintJobService : BaseService, IPrintJobService
{
  private readonly IPrintJobRepository _repository;

  public PrintJobService(
    ILogger<PrintJobService> logger,
    IPrintJobRepository repository,
    IMapper mapper,
    IOption option) : base(logger, mapper, option)
  {
    _repository = repository ?? throw new ArgumentNullException(nameof(repository));
  }

  public IValueResult<PrintJobDto> Create(PrintJobDto dto) => Operation(() =>
  {
    // A new job must arrive with Id 0; any other value is rejected as a business failure.
    if (dto.Id != 0)
      throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be 0 for new print jobs");

    IPrintJob entity = _repository.New();
    Mapper.Map<PrintJobDto, PrintJob>(dto, (PrintJob)entity);
    entity.Created = DateTime.UtcNow;
    // A new job starts with no change time; only Modify sets Changed.
    entity.Changed = null;

    _repository.Update(entity);

    // Entity.Id is logged after Update, so it holds whatever Id the repository assigned.
    Logger.LogInformation("Created print job Id={Id}", entity.Id);

    return ValueResult<PrintJobDto>.Success(Mapper.Map<PrintJobDto>(entity));
  }, nameof(Create));

  public IValueResult<PrintJobDto> Modify(PrintJobDto dto) => Operation(() =>
  {
    if (dto.Id <= 0)
      throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be > 0 for modify");

    IPrintJob? entity = _repository.Get(dto.Id);
    if (entity == null)
      throw new CodeException(ErrorCodes.Data.DataNotFound, $"PrintJob Id={dto.Id}");

    // Carry the stored creation time onto the incoming data before mapping, so the map cannot
    // overwrite the stored Created with whatever the caller sent.
    dto.Created = entity.Created;
    Mapper.Map<PrintJobDto, PrintJob>(dto, (PrintJob)entity);
    entity.Changed = DateTime.UtcNow;

    _repository.Update(entity);

    return ValueResult<PrintJobDto>.Success(Mapper.Map<PrintJobDto>(entity));
  }, nameof(Modify));

  public IValuesResult<PrintJobDto> Delete(IEnumerable<long> ids) => Operation(() =>
  {
    var list = new List<PrintJobDto>();
    foreach (var id in ids)
    {
      IPrintJob? entity = _repository.Get(id);
      // Ids with no stored job are skipped rather than failing, so the result lists only the jobs
      // actually deleted and may be empty.
      if (entity == null) continue;

      // The job is mapped before it is deleted, so the result can still describe the removed job.
      var dto = Mapper.Map<PrintJobDto>(entity);
      _repository.Delete(id);
      list.Add(dto);
    }

    return ValuesResult<PrintJobDto>.Success(list);
  }, nameof(Delete));

  public IValuesResult<PrintJobDto> GetById(IEnumerable<long> ids, Paging paging) => Operation(() =>
  {
    // The false flag is passed unchanged to the repository.
    var result = _repository.GetMore(ids, paging, false);
    return ValuesResult<PrintJobDto>.Success(Mapper.Map<IEnumerable<PrintJobDto>>(result));
  }, nameof(GetById));

  public IValuesResult<PrintJobDto> GetByStatus(PrintJobStatus status, Paging paging) => Operation(() =>
  {
    var query = _repository.GetByStatus(status);
    // Page is zero-based: page 2 with size 20 skips 40 rows and returns rows 41 to 60. When paging
    // is disabled, every matching job is returned.
    var result = paging.IsDisabled ? query : query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
    return ValuesResult<PrintJobDto>.Success(Mapper.Map<IEnumerable<PrintJobDto>>(result));
  }, nameof(GetByStatus));

  public IValuesResult<PrintJobDto> GetActive(Paging paging) => Operation(() =>
  {
    var query = _repository.GetActive();
    var result = paging.IsDisabled ? query : query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
    return ValuesResult<PrintJobDto>.Success(Mapper.Map<IEnumerable<PrintJobDto>>(result));
  }, nameof(GetActive));
}
