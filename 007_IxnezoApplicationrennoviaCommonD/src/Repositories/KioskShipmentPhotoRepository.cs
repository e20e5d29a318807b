/*
 * Records the photos of kiosk shipments and reads them back in their order. The interface types
 * are cast to the concrete entity, so callers must pass KioskShipmentPhoto instances. Each write
 * stamps Created or Changed in UTC and saves at once. Photos are found by shipment and PhotoIndex,
 * and SetPhotoCopies changes one photo's copy count in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    public class KioskShipmentPhotoRepository : IKioskShipmentPhotoRepository
    {
        private readonly RennoViaDbContext _context;
        private readonly DbSet<KioskShipmentPhoto> _dbSet;

        public KioskShipmentPhotoRepository(RennoViaDbContext context)
        {
            this._context = context ?? throw new ArgumentNullException(nameof(context));
            this._dbSet = context.KioskShipmentPhotos;
        }

        public long Add(IKioskShipmentPhoto photo)
        {
            var entity = (KioskShipmentPhoto)photo;

            // Created is set only when the caller left it at its default, so a supplied time is
            // kept.
            if (entity.Created == default(DateTime))
            {
                entity.Created = DateTime.UtcNow;
            }

            this._dbSet.Add(entity);
            this._context.SaveChanges();

            // The Id is read after SaveChanges, when the database has assigned it.
            return entity.Id;
        }

        public void AddRange(IEnumerable<IKioskShipmentPhoto> photos)
        {
            // Cast throws InvalidCastException if an element is not a KioskShipmentPhoto.
            var entities = photos
                .Cast<KioskShipmentPhoto>()
                .ToList();

            if (entities.Count == 0)
            {
                // An empty input saves nothing.
                return;
            }

            foreach (var entity in entities)
            {
                if (entity.Created == default(DateTime))
                {
                    entity.Created = DateTime.UtcNow;
                }
            }

            this._dbSet.AddRange(entities);
            this._context.SaveChanges();
        }

        public void Update(IKioskShipmentPhoto photo)
        {
            var entity = (KioskShipmentPhoto)photo;
            entity.Changed = DateTime.UtcNow;

            // A detached entity is attached with all its properties marked modified. A tracked one
            // already has its changes recorded, including Changed.
            if (this._context.Entry(entity).State == EntityState.Detached)
            {
                this._dbSet.Update(entity);
            }

            this._context.SaveChanges();
        }

        public IReadOnlyList<IKioskShipmentPhoto> GetPhotos(long shipmentId, IPaging paging)
        {
            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            // Sorting by PhotoIndex before paging keeps each page's contents stable between calls.
            var photos = this._dbSet
                .Where(p => p.ShipmentId == shipmentId)
                .OrderBy(p => p.PhotoIndex)
                .ApplyPaging(paging)
                .Cast<IKioskShipmentPhoto>()
                .ToList();

            return photos;
        }

        public void SetPhotoCopies(long shipmentId, int photoIndex, int copies)
        {
            // Only the first photo with this shipment and index is changed, and if none exists the
            // call does nothing.
            var entity = this._dbSet.FirstOrDefault(p => p.ShipmentId == shipmentId && p.PhotoIndex == photoIndex);

            if (entity == null)
            {
                return;
            }

            // The count is stored as given, with no range check.
            entity.Copies = copies;
            entity.Changed = DateTime.UtcNow;

            this._dbSet.Update(entity);
            this._context.SaveChanges();
        }
    }
}
