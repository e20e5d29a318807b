using System;
using System.Diagnostics.CodeAnalysis;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Entities.Base
{
    public abstract class SyncedEntity: TrackedEntity, ISyncedEntity
    {
        public string? ExtRef { get; set; }
        public DateTime? LastSynced { get; set; }
        /// <summary>
        /// Non-nullable, so every synced row holds a state id, default 0.
        /// </summary>
        public long SyncStateId { get; set; }
        public int SyncVersion { get; set; }
        /// <summary>
        /// Flags deletion while keeping the row.
        /// </summary>
        public bool Deleted { get; set; } = false;
    }
}
