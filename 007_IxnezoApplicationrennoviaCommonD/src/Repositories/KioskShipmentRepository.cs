/*
 * Stores kiosk shipments through one EF Core context and saves at once on every Add and Update. It
 * also answers lookups by id, by aggregation key, by status, by unacknowledged failure and by
 * purge age. Add sets Created when it is unset and copies it into Changed, and Update refreshes
 * Changed, so queries ordered by Changed ?? Created always see the latest write. Each list query
 * orders its rows before ApplyPaging and builds the list before returning, so callers never hold
 * an open query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// EF Core repository for <see cref="KioskShipment"/> records.
/// </summary>
public class KioskShipmentRepository : IKioskShipmentRepository
{
  private readonly RennoViaDbContext _context;
  private readonly Microsoft.EntityFrameworkCore.DbSet<KioskShipment> _dbSet;

  public KioskShipmentRepository(RennoViaDbContext context)
  {
    _context = context ?? throw new ArgumentNullException(nameof(context));
    _dbSet = context.KioskShipments;
  }

  public long Add(IKioskShipment shipment)
  {
    // The cast needs the concrete KioskShipment, and any other IKioskShipment implementation
    // throws InvalidCastException.
    var entity = (KioskShipment)shipment;
    if (entity.Created == default)
      entity.Created = DateTime.UtcNow;
    // On insert Changed equals Created, so purge age counts from creation until the first Update.
    entity.Changed = entity.Created;

    _dbSet.Add(entity);
    _context.SaveChanges();
    // Id is read after SaveChanges, once EF Core has written the generated key back.
    return entity.Id;
  }

  public void Update(IKioskShipment shipment)
  {
    var entity = (KioskShipment)shipment;
    entity.Changed = DateTime.UtcNow;
    // A tracked entity is saved through change tracking, and only a detached instance is attached
    // with Update, which marks all its properties modified.
    if (_context.Entry<KioskShipment>(entity).State == Microsoft.EntityFrameworkCore.EntityState.Detached)
      _dbSet.Update(entity);
    _context.SaveChanges();
  }

  public IKioskShipment? Get(long id)
  {
    return _dbSet.FirstOrDefault(s => s.Id == id);
  }

  public IKioskShipment? GetByAggKey(string aggregationKey)
  {
    // A null, empty or whitespace key returns null without querying.
    if (string.IsNullOrWhiteSpace(aggregationKey))
      return null;
    return _dbSet.FirstOrDefault(s => s.AggregationKey == aggregationKey);
  }

  public IReadOnlyList<IKioskShipment> GetByStatus(IReadOnlyList<KioskShipmentStatus> states, IPaging paging)
  {
    // An empty or null state list returns before paging is checked, so a null paging is only
    // rejected when states are given.
    if (states == null || states.Count == 0)
      return Array.Empty<IKioskShipment>();
    if (paging == null)
      throw new ArgumentNullException(nameof(paging));

    var wanted = states.ToList();
    // Ordering by Created, oldest first, before paging keeps page boundaries stable.
    return [.._dbSet.Where(s => wanted.Contains(s.Status)).OrderBy(s => s.Created).ApplyPaging(paging).Cast<IKioskShipment>()];
  }

  public IReadOnlyList<IKioskShipment> GetPurgeCandidates(int olderThanDays, IPaging paging)
  {
    if (paging == null)
      throw new ArgumentNullException(nameof(paging));
    // Zero or negative days returns nothing rather than a cutoff in the future.
    if (olderThanDays <= 0)
      return Array.Empty<IKioskShipment>();

    // With olderThanDays 30, a Staged, unpurged shipment last changed 31 days ago qualifies,
    // while one changed 29 days ago does not.
    var cutoff = DateTime.UtcNow.AddDays(-olderThanDays);
    return [
      .._dbSet
        .Where(s => (s.Status == KioskShipmentStatus.Staged
          || s.Status == KioskShipmentStatus.Failed
          || s.Status == KioskShipmentStatus.Cancelled)
          && s.ArchivePurgedAt == null
          && (s.Changed ?? s.Created) < cutoff)
        .OrderBy(s => s.Changed ?? s.Created)
        .ApplyPaging(paging)
        .Cast<IKioskShipment>()
    ];
  }

  /// <summary>
  /// Uses the same filter as GetUnacknowledgedFailures, but counts every row without paging.
  /// </summary>
  public int CountUnacknowledgedFailures()
    => _dbSet.Count(s => s.Status == KioskShipmentStatus.Failed && !s.IsAcknowledged);

  public IReadOnlyList<IKioskShipment> GetUnacknowledgedFailures(IPaging paging)
  {
    if (paging == null)
      throw new ArgumentNullException(nameof(paging));
    return [
      .._dbSet
        .Where(s => s.Status == KioskShipmentStatus.Failed && !s.IsAcknowledged)
        .OrderByDescending(s => s.Changed ?? s.Created)
        .ApplyPaging(paging)
        .Cast<IKioskShipment>()
    ];
  }
}
