using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Entities.Base
{
    public abstract class IdEntity: BaseEntity, IIdEntity
    {
        /// <summary>
        /// The database assigns Id on insert; leave it 0 on new entities.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
    }
}
