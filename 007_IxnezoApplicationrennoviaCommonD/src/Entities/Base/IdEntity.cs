using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnezo.Application.rennovia.Common.Data.Entities.Base
{
    public abstract class IdEntity: BaseEntity
    {
        /// <summary>
        /// The database assigns Id on insert; leave it 0 on new entities.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
    }
}
