/*
 * PoliDivEntity is a named entity that can belong to a division and nest under another entity,
 * with audit times and linked events.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// A political entity of a division; ParentId places it under another entity.
    /// </summary>
    public partial class PoliDivEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// When ParentId is null the entity has no parent, and when PoliDivId is null it belongs to
        /// no division.
        /// </summary>
        public long? ParentId { get; set; }

        public long? PoliDivId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// CreatedAt is always present, while the other times stay empty until they are set.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public DateTime? ProcessedAt { get; set; }

        public PoliDivEntity PoliDivEntity1 { get; set; }

        public ICollection<PoliDivEntity> PoliDivEntities1 { get; set; }

        public PoliDiv PoliDiv { get; set; }

        public ICollection<Event> Events { get; set; }
    }
}
