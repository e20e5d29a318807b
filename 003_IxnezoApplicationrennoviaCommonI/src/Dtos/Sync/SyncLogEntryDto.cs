using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

/// <summary>One entry of the shop's sync log.</summary>
public class SyncLogEntryDto : IDto
{
}
