using Ixnezo.Application.rennovia.Common.Data.Itfc;
using System;
using System.Collections.Generic;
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
/// Service zum Verwalten von Druckprofilen.
/// </summary>
public class PrintingProfileService : BaseService, IPrintingProfileService
{
    private readonly IPrintingProfileRepository _repository;

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="PrintingProfileService"/>-Klasse.
    /// </summary>
    public PrintingProfileService(ILogger<PrintingProfileService> logger, IPrintingProfileRepository repository, IMapper mapper, IOption option) : base(logger, mapper, option)
    {
        _repository = repository ?? throw new System.ArgumentNullException(nameof(repository));
    }

    /// <summary>
    /// Creates a profile with a unique name; the id must be 0 because the repository assigns it.
    /// Duplicate names are rejected before anything is written.
    /// </summary>
    public IValueResult<PrintingProfileDto> Create(PrintingProfileDto dto)
    {
        return Operation(() =>
        {
            if (dto.Id != 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be 0 for new profiles");
            }

            if (string.IsNullOrWhiteSpace(dto.Name))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Name");
            }

            // The name check and the insert are separate calls, so two concurrent creates with the
            // same name can both pass this check.
            if (_repository.GetByName(dto.Name) != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, "PrintingProfile '" + dto.Name + "'");
            }

            var entity = _repository.New();
            Mapper.Map(dto, (PrintingProfile)entity);
            // Timestamps are set after mapping so any Created or Changed values sent in the DTO
            // are overwritten.
            entity.Created = System.DateTime.UtcNow;
            entity.Changed = null;
            _repository.Update(entity);
            return ValueResult<PrintingProfileDto>.Success(Mapper.Map<PrintingProfileDto>(entity));
        }, nameof(Create));
    }

    /// <summary>
    /// Updates an existing profile; a missing id yields Element_Not_Found rather than creating a
    /// new one.
    /// </summary>
    public IValueResult<PrintingProfileDto> Modify(PrintingProfileDto dto)
    {
        return Operation(() =>
        {
            if (dto.Id <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be > 0 for modify");
            }

            var entity = _repository.Get(dto.Id);
            if (entity == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"PrintingProfile Id={dto.Id}");
            }

            // Created is copied into the DTO before mapping, so the map writes back the stored
            // value instead of the caller's; this also changes the caller's DTO.
            dto.Created = entity.Created; // preserve creation
            Mapper.Map(dto, (PrintingProfile)entity);
            entity.Changed = System.DateTime.UtcNow;
            _repository.Update(entity);
            return ValueResult<PrintingProfileDto>.Success(Mapper.Map<PrintingProfileDto>(entity));
        }, nameof(Modify));
    }

    /// <summary>
    /// Deletes each id that exists and returns the deleted profiles; unknown or duplicate ids are
    /// skipped silently, so an empty list means nothing was removed.
    /// </summary>
    public IValuesResult<PrintingProfileDto> Delete(IEnumerable<long> ids)
    {
        return Operation(() =>
        {
            var deleted = new List<PrintingProfileDto>();
            foreach (var id in ids)
            {
                var entity = _repository.Get(id);
                if (entity != null)
                {
                    // Mapped before deleting so the returned DTO still reflects the removed row.
                    var dto = Mapper.Map<PrintingProfileDto>(entity);
                    _repository.Delete(id);
                    deleted.Add(dto);
                }
            }
            return ValuesResult<PrintingProfileDto>.Success(deleted);
        }, nameof(Delete));
    }

    public IValuesResult<PrintingProfileDto> GetById(IEnumerable<long> ids, Paging paging)
    {
        return Operation(() =>
        {
            // The false flag is passed straight to the repository; paging is applied there, not
            // here.
            var query = _repository.GetMore(ids, paging, false);
            return ValuesResult<PrintingProfileDto>.Success(Mapper.Map<IEnumerable<PrintingProfileDto>>(query));
        }, nameof(GetById));
    }

    /// <summary>
    /// Throws Element_Not_Found when no default is configured instead of returning an empty result.
    /// </summary>
    public IValueResult<PrintingProfileDto> GetDefault()
    {
        return Operation(() =>
        {
            var entity = _repository.GetDefault();
            if (entity == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, "No default printing profile configured");
            }
            return ValueResult<PrintingProfileDto>.Success(Mapper.Map<PrintingProfileDto>(entity));
        }, nameof(GetDefault));
    }
}
