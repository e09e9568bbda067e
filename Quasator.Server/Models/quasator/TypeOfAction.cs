/*
 * TypeOfAction is a kind of event action, with a name, audit fields and the event actions of that
 * kind.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// Kind of event action; 1 is a comment and 2 a thumbs up or down.
    /// </summary>
    public partial class TypeOfAction
    {
        /// <summary>
        /// The database generates this key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public DateTime? ProcessedAt { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }

        public string DeletedBy { get; set; }

        public string ProcessedBy { get; set; }

        /// <summary>
        /// These are the actions whose TypeOfActionId points at this row.
        /// </summary>
        public ICollection<EventAction> EventActions { get; set; }
    }
}
