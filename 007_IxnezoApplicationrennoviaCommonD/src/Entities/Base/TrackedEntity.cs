using System;
using System.ComponentModel.DataAnnotations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Entities.Base
{
    public abstract class TrackedEntity: IdEntity, ITrackedEntity
    {
        /// <summary>
        /// Set to the current UTC time when constructed; Changed stays null until assigned.
        /// </summary>
        [Required] public DateTime Created { get; set; } = DateTime.UtcNow;
        public DateTime? Changed { get; set; }
    }
}
