using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
	/// <summary>
	/// Link table keyed by the pair (category id, product id) rather than one id, so it does not
	/// derive from EntityRepository.
	/// </summary>
	public class MandatoryProductRepository : IMandatoryProductRepository
	{
		protected readonly RennoViaDbContext _context;
		protected readonly DbSet<MandatoryProduct> _dbSet;

		public MandatoryProductRepository(RennoViaDbContext context)
		{
			_context = context ?? throw new ArgumentNullException(nameof(context));
			_dbSet = _context.Set<MandatoryProduct>();
		}

		public IMandatoryProduct New()
		{
			return new MandatoryProduct();
		}

		public IMandatoryProduct Get(long categoryId, long productId, bool includeTransient = false)
		{
			// Key values must follow the composite key order, category before product.
			return _dbSet.Find(categoryId, productId);
		}

		public IQueryable<IMandatoryProduct> GetByCategory(long categoryId, bool includeTransient = false)
		{
			return _dbSet.Where(m => m.ProductCategoryId == categoryId);
		}

		public IQueryable<IMandatoryProduct> GetByProduct(long productId, bool includeTransient = false)
		{
			return _dbSet.Where(m => m.ProductId == productId);
		}

		public IQueryable<IMandatoryProduct> GetByType(Itfc.Enumerations.MandatoryProductType type, bool includeTransient = false)
		{
			return _dbSet.Where(m => m.Type == type);
		}

		/// <summary>
		/// Same paging rule as elsewhere: zero-based page, page size zero or less returns all rows.
		/// </summary>
		public IQueryable<IMandatoryProduct> Query(IPaging paging, bool includeTransient = false)
		{
			if (paging == null)
				throw new ArgumentNullException(nameof(paging));

			var query = _dbSet.AsQueryable();

			if (!paging.IsDisabled && paging.PageSize > 0)
			{
				query = query
					.OrderBy(m => m.ProductCategoryId)
					.ThenBy(m => m.ProductId)
					.Skip(paging.Page * paging.PageSize)
					.Take(paging.PageSize);
			}

			return query;
		}

		public void Update(IMandatoryProduct entity)
		{
			if (entity == null)
				throw new ArgumentNullException(nameof(entity));

			// Implementations other than MandatoryProduct are silently ignored, with no save and
			// no exception.
			var mandatoryProduct = entity as MandatoryProduct;
			if (mandatoryProduct != null)
			{
				_context.Entry(mandatoryProduct).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
				_context.SaveChanges();
			}
		}

		public void Delete(long categoryId, long productId)
		{
			var entity = Get(categoryId, productId);
			if (entity != null)
			{
				Delete(entity);
			}
		}

		public void Delete(IMandatoryProduct entity)
		{
			if (entity == null)
				throw new ArgumentNullException(nameof(entity));

			var mandatoryProduct = entity as MandatoryProduct;
			if (mandatoryProduct != null)
			{
				_dbSet.Remove(mandatoryProduct);
				_context.SaveChanges();
			}
		}

		/// <summary>
		/// All removals are staged first and committed in a single SaveChanges, so either every
		/// link for the category goes or none does.
		/// </summary>
		public void DeleteByCategory(long categoryId)
		{
			var items = GetByCategory(categoryId).OfType<MandatoryProduct>().ToList();
			foreach (var item in items)
			{
				_dbSet.Remove(item);
			}
			_context.SaveChanges();
		}

		/// <summary>
		/// Same single-commit removal as DeleteByCategory, applied to every link of one product.
		/// </summary>
		public void DeleteByProduct(long productId)
		{
			var items = GetByProduct(productId).OfType<MandatoryProduct>().ToList();
			foreach (var item in items)
			{
				_dbSet.Remove(item);
			}
			_context.SaveChanges();
		}
	}
}
