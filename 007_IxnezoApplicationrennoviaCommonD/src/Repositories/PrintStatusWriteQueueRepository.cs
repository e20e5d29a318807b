using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

public class PrintStatusWriteQueueRepository : IPrintStatusWriteQueueRepository
{
	private readonly RennoViaDbContext _context;
	private readonly DbSet<PrintStatusWriteQueueRow> _dbSet;

	public PrintStatusWriteQueueRepository(RennoViaDbContext context)
	{
		_context = context ?? throw new ArgumentNullException(nameof(context));
		_dbSet = context.PrintStatusWriteQueueRows;
	}

	/// <summary>
	/// The cast requires the concrete entity type; any other implementation throws
	/// InvalidCastException. Created is stamped only when unset, so a caller-supplied time is kept.
	/// </summary>
	public long Add(IPrintStatusWriteQueueRow row)
	{
		var entity = (PrintStatusWriteQueueRow)row;
		if (entity.Created == default)
			entity.Created = DateTime.UtcNow;

		_dbSet.Add(entity);
		_context.SaveChanges();
		// Id is read after SaveChanges because the store assigns it on insert.
		return entity.Id;
	}

	public void Update(IPrintStatusWriteQueueRow row)
	{
		var entity = (PrintStatusWriteQueueRow)row;
		// Changed is always overwritten with the current UTC time, even if the caller set it.
		entity.Changed = DateTime.UtcNow;
		_dbSet.Update(entity);
		_context.SaveChanges();
	}

	public IPrintStatusWriteQueueRow? Get(long id) =>
		_dbSet.FirstOrDefault(r => r.Id == id);

	/// <summary>
	/// Oldest enqueued first, at most limit rows; a limit of zero or less yields an empty list.
	/// </summary>
	public IReadOnlyList<IPrintStatusWriteQueueRow> GetByState(PrintStatusWriteQueueState state, int limit = 50) =>
		_dbSet.Where(r => r.State == state).OrderBy(r => r.Enqueued).Take(limit).Cast<IPrintStatusWriteQueueRow>().ToList();

	/// <summary>
	/// States with no rows are absent from the result rather than mapped to zero.
	/// </summary>
	public IDictionary<PrintStatusWriteQueueState, int> CountByState()
	{
		return _dbSet
			.GroupBy(r => r.State)
			.Select(g => new { g.Key, Count = g.Count() })
			.ToDictionary(x => x.Key, x => x.Count);
	}

	// Returns the most recent row per OrderItemId among rows that are not cancelled,
	// keeping only those whose TargetStatus equals the given status.
	public IReadOnlyList<IPrintStatusWriteQueueRow> GetLatestByItemForStatus(PrintStatusEnum target) =>
		_dbSet
			.Where(r => r.State != PrintStatusWriteQueueState.Cancelled)
			.OrderByDescending(r => r.Enqueued)
			.AsEnumerable() // SQLite-safe materialization before grouping
			.GroupBy(r => r.OrderItemId)
			.Select(g => g.First())
			.Where(r => r.TargetStatus == target)
			.Cast<IPrintStatusWriteQueueRow>()
			.ToList();

	/// <summary>
	/// Only Pending rows are returned, oldest first; an unknown item yields an empty list.
	/// </summary>
	public IReadOnlyList<IPrintStatusWriteQueueRow> GetPendingForItem(long orderItemId) =>
		_dbSet
			.Where(r => r.OrderItemId == orderItemId
				&& r.State == PrintStatusWriteQueueState.Pending)
			.OrderBy(r => r.Enqueued)
			.Cast<IPrintStatusWriteQueueRow>()
			.ToList();
}
