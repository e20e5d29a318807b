using Ixnezo.Application.rennovia.Common.Data.Itfc;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

/// <summary>
/// Service zum Verwalten der Zuordnung PrintJob <-> Media.
/// </summary>
public class PrintJobMediaService : BaseService, IPrintJobMediaService
{
    private readonly IPrintJobMediaRepository _repository;

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="PrintJobMediaService"/>-Klasse.
    /// </summary>
    public PrintJobMediaService(ILogger<PrintJobMediaService> logger, IPrintJobMediaRepository repository, IMapper mapper, IOption option) : base(logger, mapper, option)
    {
        _repository = repository ?? throw new System.ArgumentNullException(nameof(repository));
    }

    /// <summary>
    /// Adds a link identified by the pair (PrintJobId, MediaId); both ids must be positive, and an
    /// existing pair is rejected.
    /// </summary>
    public IValueResult<PrintJobMediaDto> Add(PrintJobMediaDto dto)
    {
        return Operation(() =>
        {
            if (dto.PrintJobId <= 0) throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "PrintJobId");
            if (dto.MediaId <= 0) throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "MediaId");
            // As with profiles, the existence check and the insert are not atomic.
            if (_repository.Get(dto.PrintJobId, dto.MediaId) != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"PrintJobMedia ({dto.PrintJobId}, {dto.MediaId})");
            }
            var entity = _repository.New();
            Mapper.Map(dto, (Data.Entities.PrintJobMedia)entity);
            _repository.Update(entity);
            return ValueResult<PrintJobMediaDto>.Success(Mapper.Map<PrintJobMediaDto>(entity));
        }, nameof(Add));
    }

    /// <summary>
    /// The pair in the DTO selects the link, so mapping cannot move a link to another job or
    /// medium; the key values already match.
    /// </summary>
    public IValueResult<PrintJobMediaDto> Modify(PrintJobMediaDto dto)
    {
        return Operation(() =>
        {
            var entity = _repository.Get(dto.PrintJobId, dto.MediaId);
            if (entity == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"PrintJobMedia ({dto.PrintJobId}, {dto.MediaId})");
            }
            Mapper.Map(dto, (Data.Entities.PrintJobMedia)entity);
            _repository.Update(entity);
            return ValueResult<PrintJobMediaDto>.Success(Mapper.Map<PrintJobMediaDto>(entity));
        }, nameof(Modify));
    }

    /// <summary>
    /// Idempotent: removing a link that does not exist still returns Ok.
    /// </summary>
    public IResult Remove(long printJobId, long mediaId)
    {
        return Operation<IResult>(() =>
        {
            var entity = _repository.Get(printJobId, mediaId);
            if (entity != null)
            {
                _repository.Delete(printJobId, mediaId);
            }
            return Result.Ok;
        }, nameof(Remove));
    }

    public IValuesResult<PrintJobMediaDto> GetByPrintJob(long printJobId, Paging paging)
    {
        return Operation(() =>
        {
            var query = _repository.GetBySequence(printJobId);
            // Page is zero-based: Page 2 with PageSize 20 skips 40 rows and returns rows 41 to 60.
            // Skip is applied to the repository's sequence order.
            IQueryable<IPrintJobMedia> result = paging.IsDisabled ? query : query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            return ValuesResult<PrintJobMediaDto>.Success(Mapper.Map<IEnumerable<PrintJobMediaDto>>(result));
        }, nameof(GetByPrintJob));
    }
}
