/*
 * Adds an offset-and-limit step to any IQueryable, driven by an IPaging.
 */
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    public static class PagingExtensions
    {
        /// <summary>
        /// Page is zero-based; a disabled paging returns every row.
        /// </summary>
        public static IQueryable<T> ApplyPaging<T>(this IQueryable<T> query, IPaging paging)
        {
            if (!paging.IsDisabled)
            {
                // For example, Page 2 with PageSize 50 skips 100 rows and takes the next 50.
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            return query;
        }
    }
}
