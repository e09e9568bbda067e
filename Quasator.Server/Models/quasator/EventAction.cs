/*
 * EventAction is one row per thing done to an event, tied by required keys to its event and its
 * kind of action. It also holds optional status, file and thumbs values, and audit times and
 * users.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// Something done on an event: a comment, a thumbs up or down, a status change.
    /// </summary>
    public partial class EventAction
    {
        /// <summary>
        /// The database assigns this key when the row is inserted.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// TypeOfActionId and EventId are required long keys, so every action has a kind and an
        /// event.
        /// </summary>
        public long TypeOfActionId { get; set; }

        public long EventId { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Thumbs is a nullable bool, so an action can carry no thumbs value at all.
        /// </summary>
        public bool? Thumbs { get; set; }

        public long? StatusId { get; set; }

        /// <summary>
        /// StatusIdOld sits beside StatusId, so a status change can keep both a status before and a
        /// status after. Both are optional.
        /// </summary>
        public long? StatusIdOld { get; set; }

        public long? FileId { get; set; }

        /// <summary>
        /// CreatedAt is the only audit time that cannot be null, so every row has one.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public DateTime? ProcessedAt { get; set; }

        public DateTime? AssignedByAt { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }

        public string DeletedBy { get; set; }

        public string ProcessedBy { get; set; }

        public AspNetUser AspNetUser { get; set; }

        public Event Event { get; set; }

        public File File { get; set; }

        public Status Status { get; set; }

        public Status Status1 { get; set; }

        public TypeOfAction TypeOfAction { get; set; }
    }
}
