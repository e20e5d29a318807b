using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repository for printing profiles; generic CRUD comes from EntityRepository, this class adds
    /// lookups by profile attributes.
    /// </summary>
    public class PrintingProfileRepository : EntityRepository<PrintingProfile>, IPrintingProfileRepository
    {
        public PrintingProfileRepository(RennoViaDbContext context) : base(context)
        {
        }

        public override PrintingProfile New()
        {
            return new PrintingProfile();
        }

        // Implementação do IEntityRepository<IPrintingProfile>
        IPrintingProfile IEntityRepository<IPrintingProfile>.New() => New();
        IPrintingProfile IEntityRepository<IPrintingProfile>.Get(long id) => Get(id);
        IQueryable<IPrintingProfile> IEntityRepository<IPrintingProfile>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient) =>
            GetMore(ids, paging, includeTransient);
        IQueryable<IPrintingProfile> IEntityRepository<IPrintingProfile>.Query(Paging paging, bool includeTransient) =>
            Query(paging, includeTransient);

        /// <summary>
        /// The cast assumes every IPrintingProfile passed in is a PrintingProfile; any other
        /// implementation throws InvalidCastException.
        /// </summary>
        void IEntityRepository<IPrintingProfile>.Update(IPrintingProfile entity) => Update((PrintingProfile)entity);
        void IEntityRepository<IPrintingProfile>.Delete(IPrintingProfile entity) => Delete((PrintingProfile)entity);

        public IPrintingProfile? GetByName(string name)
        {
            // Null, empty or whitespace names return null without touching the database.
            if (string.IsNullOrWhiteSpace(name))
                return null;

            return _dbSet.FirstOrDefault(p => p.Name == name);
        }

        public IQueryable<IPrintingProfile> GetByColorMode(ColorMode colorMode)
        {
            return _dbSet.Where(p => p.ColorMode == colorMode);
        }

        public IQueryable<IPrintingProfile> GetByQuality(PrintQuality quality)
        {
            return _dbSet.Where(p => p.Quality == quality);
        }

        public IQueryable<IPrintingProfile> GetByPaperSize(string paperSize)
        {
            // A blank paper size yields an empty query rather than null, so callers can still
            // compose and enumerate it.
            if (string.IsNullOrWhiteSpace(paperSize))
                return _dbSet.Where(p => false);

            return _dbSet.Where(p => p.PaperSize == paperSize);
        }

        public IQueryable<IPrintingProfile> GetByPaperType(string paperType)
        {
            if (string.IsNullOrWhiteSpace(paperType))
                return _dbSet.Where(p => false);

            return _dbSet.Where(p => p.PaperType == paperType);
        }

        /// <summary>
        /// With no ordering criteria besides Id, the "default" is simply the profile with the
        /// lowest Id; null when the table is empty.
        /// </summary>
        public IPrintingProfile? GetDefault()
        {
            // Retorna o primeiro perfil disponível
            return _dbSet.OrderBy(p => p.Id).FirstOrDefault();
        }
    }
}
