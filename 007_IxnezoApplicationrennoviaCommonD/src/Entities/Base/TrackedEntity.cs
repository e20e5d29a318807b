using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities.Base
{
    public abstract class TrackedEntity: IdEntity
    {
        /// <summary>
        /// Set to the current UTC time when constructed; Changed stays null until assigned.
        /// </summary>
        [Required] public DateTime Created { get; set; } = DateTime.UtcNow;
        public DateTime? Changed { get; set; }
    }
}
