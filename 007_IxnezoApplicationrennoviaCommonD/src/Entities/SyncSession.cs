using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    public class SyncSession: TrackedEntity,ISyncSession
    {
        /// <summary>
        /// `required` makes every session start with status, type and direction set.
        /// </summary>
        [Required] public required SyncStatus Status { get; set; }
        [Required] public required SyncType SyncType { get; set; }
        [Required] public required SyncDirection SyncDirection { get; set; }
        /// <summary>
        /// Has no length limit, unlike RemoteSessionRef, which is capped at 64.
        /// </summary>
        public string? ErrorMessage { get; set; }
        [MaxLength(64)] public string? RemoteSessionRef { get; set; }
    }
}
