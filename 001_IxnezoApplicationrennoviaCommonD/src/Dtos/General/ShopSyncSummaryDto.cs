using System;
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Outcome of a shop push, pull or reconcile run.
/// </summary>
public class ShopSyncSummaryDto : IDto
{
	/// <summary>Timestamp when the run began.</summary>
	public DateTime Started { get; set; }

	/// <summary>Timestamp at run end, if finished.</summary>
	public DateTime? Finished { get; set; }

	/// <summary>
	/// Tells which of the run counters (Pushed or Pulled) applies.
	/// </summary>
	public SyncDirection Direction { get; set; }

	/// <summary>Local session id for the push direction.</summary>
	public long? LocalSessionId { get; set; }

	/// <summary>
	/// Stays null when the remote side gave no session reference.
	/// </summary>
	public string? RemoteSessionRef { get; set; }

	/// <summary>Rows accepted by the remote during a push.</summary>
	public int Pushed { get; set; }

	/// <summary>Rows fetched + applied locally during a pull.</summary>
	public int Pulled { get; set; }

	/// <summary>Rows that returned an IError during either direction.</summary>
	public int Failed { get; set; }

	/// <summary>Rows skipped during the run.</summary>
	public int Skipped { get; set; }

	/// <summary>True when the overall run succeeded.</summary>
	public bool Succeeded { get; set; }

	/// <summary>Collected IError instances across the run. Empty on a clean pass.</summary>
	public List<IError> CollectedErrors { get; set; } = new();

	/// <summary>
	/// Null until Finished is set; for example, Started at 10:00 and Finished at 10:05 gives 5
	/// minutes.
	/// </summary>
	public TimeSpan? Duration =>
		this.Finished.HasValue ? this.Finished.Value - this.Started : (TimeSpan?)null;

	/// <summary>True if the collection has at least one error.</summary>
	public bool HasErrors => this.CollectedErrors.Any();
}
