using System;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Live snapshot of the shop sync state.
/// </summary>
public class ShopSyncStatusDto : IDto
{
	/// <summary>True while a push/pull is executing.</summary>
	public bool IsRunning { get; set; }

	/// <summary>True when the synchronisation is configured.</summary>
	public bool IsConfigured { get; set; }

	/// <summary>True when the synchronisation is enabled.</summary>
	public bool IsEnabled { get; set; }

	/// <summary>Timestamp of the last run start.</summary>
	public DateTime? LastRunStarted { get; set; }

	/// <summary>Timestamp of the last run end.</summary>
	public DateTime? LastRunFinished { get; set; }

	/// <summary>Most recent terminal outcome. Null before the first run.</summary>
	public bool? LastRunSucceeded { get; set; }

	/// <summary>User-friendly summary of the last failure, if any.</summary>
	public string? LastError { get; set; }

	/// <summary>Current progress step label.</summary>
	public string? CurrentStep { get; set; }

	/// <summary>Progress of <see cref="CurrentStep"/>.</summary>
	public int CurrentProgress { get; set; }

	/// <summary>Total rows the current step expects to process (0 if unknown).</summary>
	public int CurrentTotal { get; set; }

	/// <summary>Rows processed so far in the current step.</summary>
	public int CurrentDone { get; set; }
}
