using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// State of an event; Color fills the event's marker on the map.
    /// </summary>
    public partial class Status
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public ICollection<Event> Events { get; set; }

        public ICollection<EventAction> EventActions { get; set; }

        /// <summary>
        /// Actions whose StatusIdOld points here.
        /// </summary>
        public ICollection<EventAction> EventActions1 { get; set; }
    }
}
