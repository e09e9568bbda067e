/*
 * EventFile is one join row linking a stored file to an event, with creation and update times.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// Links a stored file (a photo) to an event.
    /// </summary>
    public partial class EventFile
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Both keys are required, so a link always names an event and a file.
        /// </summary>
        public long EventId { get; set; }

        public long FileId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public Event Event { get; set; }

        public File File { get; set; }
    }
}
