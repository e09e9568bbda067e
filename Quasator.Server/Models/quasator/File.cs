using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// An uploaded file, kept in the database as its bytes with a hash of them.
    /// </summary>
    public partial class File
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public byte[] BlobFile { get; set; }

        public string HashCode { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public ICollection<EventAction> EventActions { get; set; }

        public ICollection<EventFile> EventFiles { get; set; }
    }
}
