using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    public class SyncState: TrackedEntity,ISyncState
    {
        /// <summary>
        /// Plain id with no navigation property or foreign-key attribute declared here.
        /// </summary>
        [Required] public required long SessionId { get; set; }
        /// <summary>
        /// `required` makes callers set both values when creating the state.
        /// </summary>
        [Required] public required SyncStatus Status { get; set; }
        public string? ErrorMessage { get; set; }
    }
}
