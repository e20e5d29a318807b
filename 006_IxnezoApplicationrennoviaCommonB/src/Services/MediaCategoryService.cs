using Ixnezo.Application.rennovia.Common.Data.Itfc;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

/// <summary>
/// Each public method runs inside Operation, which receives the method name for the result.
/// </summary>
public class MediaCategoryService : BaseService, IMediaCategoryService
{
    private readonly IMediaCategoryRepository _repository;

    public MediaCategoryService(ILogger<MediaCategoryService> logger, IMediaCategoryRepository repository, IMapper mapper, IOption option)
        : base(logger, mapper, option)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
    }

    public IValueResult<MediaCategoryDto> Create(MediaCategoryDto dto)
    {
        return Operation(() =>
        {
            // A non-zero id would target an existing row, so new categories must arrive with id 0.
            if (dto.Id != 0) throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be 0 for new media categories");
            if (string.IsNullOrWhiteSpace(dto.Code)) throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Code");
            // The lookup passes true as its second argument, and a match of any kind rejects the
            // new code as a duplicate.
            if (_repository.GetByCode(dto.Code, true) != null) throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"MediaCategory with code '{dto.Code}'");
            var entity = _repository.New();
            // The mapping fills the entity from the DTO, including Changed; the two assignments
            // after it must follow the mapping or it would overwrite them.
            Mapper.Map(dto, (MediaCategory)entity);
            entity.Created = DateTime.UtcNow;
            entity.Changed = null;
            _repository.Update(entity);
            Logger.LogInformation("Created media category Id={Id} Code={Code}", entity.Id, entity.Code);
            return ValueResult<MediaCategoryDto>.Success(Mapper.Map<MediaCategoryDto>(entity));
        }, nameof(Create));
    }

    public IValueResult<MediaCategoryDto> Modify(MediaCategoryDto dto)
    {
        return Operation(() =>
        {
            // Zero or negative ids are rejected before any lookup; 1000 means the id was not
            // found.
            if (dto.Id <= 0) throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be > 0 for modify");
            var entity = _repository.Get(dto.Id);
            if (entity == null) throw new CodeException(ErrorCodes.Data.DataNotFound, $"MediaCategory Id={dto.Id}");
            // The DTO is overwritten with the stored sync fields and creation time before mapping,
            // so the mapping copies them back unchanged; a caller cannot alter them through
            // Modify.
            dto.ExtRef = entity.ExtRef;
            dto.LastSynced = entity.LastSynced;
            dto.SyncStateId = entity.SyncStateId;
            dto.SyncVersion = entity.SyncVersion;
            dto.Created = entity.Created;
            Mapper.Map(dto, (MediaCategory)entity);
            entity.Changed = DateTime.UtcNow;
            _repository.Update(entity);
            return ValueResult<MediaCategoryDto>.Success(Mapper.Map<MediaCategoryDto>(entity));
        }, nameof(Modify));
    }

    public IValuesResult<MediaCategoryDto> Delete(IEnumerable<long> ids)
    {
        return Operation(() =>
        {
            var removed = new List<MediaCategoryDto>();
            foreach (var id in ids)
            {
                var entity = _repository.Get(id);
                // Unknown ids are skipped silently, so the result lists only the categories
                // actually deleted, in input order; an empty id list returns an empty result.
                if (entity == null) continue;
                // The DTO is mapped before deletion so the result still describes the removed
                // entity.
                var dto = Mapper.Map<MediaCategoryDto>(entity);
                _repository.Delete(id);
                removed.Add(dto);
            }
            return ValuesResult<MediaCategoryDto>.Success(removed);
        }, nameof(Delete));
    }

    public IValuesResult<MediaCategoryDto> GetById(IEnumerable<long> ids, Paging paging)
    {
        return Operation(() =>
        {
            var entities = _repository.GetMore(ids, paging, false);
            return ValuesResult<MediaCategoryDto>.Success(Mapper.Map<IEnumerable<MediaCategoryDto>>(entities));
        }, nameof(GetById));
    }

    public IValuesResult<MediaCategoryDto> GetRoots(Paging paging)
    {
        return Operation(() =>
        {
            var roots = _repository.GetRoots(false);
            // Page is zero-based: page 2 with size 25 skips 50 items and returns items 51 to 75. A
            // page past the end yields an empty list, not an error.
            var paged = !paging.IsDisabled
                ? roots.Skip(paging.Page * paging.PageSize).Take(paging.PageSize)
                : roots;
            return ValuesResult<MediaCategoryDto>.Success(Mapper.Map<IEnumerable<MediaCategoryDto>>(paged));
        }, nameof(GetRoots));
    }

    public IValuesResult<MediaCategoryDto> GetChildren(long parentId, Paging paging)
    {
        return Operation(() =>
        {
            var children = _repository.GetChildren(parentId, false);
            var paged = !paging.IsDisabled
                ? children.Skip(paging.Page * paging.PageSize).Take(paging.PageSize)
                : children;
            return ValuesResult<MediaCategoryDto>.Success(Mapper.Map<IEnumerable<MediaCategoryDto>>(paged));
        }, nameof(GetChildren));
    }
}
