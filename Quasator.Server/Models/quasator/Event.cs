using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// A reported incident: its type, where it happened, its status and who reported it.
    /// </summary>
    public partial class Event
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long TypeOfEventId { get; set; }

        public string Observation { get; set; }

        public double? Lat { get; set; }

        public double? Lng { get; set; }

        public long? StatusId { get; set; }

        /// <summary>
        /// Key of the political entity; its row is PoliDivEntity1.
        /// </summary>
        public long? PoliDivEntity { get; set; }

        public long? PoliDivId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }

        public AspNetUser AspNetUser { get; set; }

        public Quasator.Server.Models.quasator.PoliDivEntity PoliDivEntity1 { get; set; }

        public PoliDiv PoliDiv { get; set; }

        public Status Status { get; set; }

        public TypeOfEvent TypeOfEvent { get; set; }

        public ICollection<EventAction> EventActions { get; set; }

        public ICollection<EventFile> EventFiles { get; set; }
    }
}
