/*
 * PoliDiv is a political division with an optional parent, name, code, coordinates and audit
 * fields. It links to sub-divisions, entities and events.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// A political division; ParentId places it under another division.
    /// </summary>
    public partial class PoliDiv
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// When ParentId is null, the division has no parent and sits at the top of the tree.
        /// </summary>
        public long? ParentId { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Lat and Lng are nullable, so a division may have no position.
        /// </summary>
        public double? Lat { get; set; }

        public double? Lng { get; set; }

        /// <summary>
        /// CreatedAt is required, while the other audit times stay null until they are set.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public DateTime? ProcessedAt { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }

        public string DeletedBy { get; set; }

        public string ProcessedBy { get; set; }

        public PoliDiv PoliDiv1 { get; set; }

        public ICollection<PoliDiv> PoliDivs1 { get; set; }

        public ICollection<PoliDivEntity> PoliDivEntities { get; set; }

        public ICollection<Event> Events { get; set; }
    }
}
