/*
 * A mapped role row, with its name, normalized name, concurrency stamp and user links.
 */
using System.ComponentModel.DataAnnotations;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// Row of the Identity roles table.
    /// </summary>
    public partial class AspNetRole
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        public string NormalizedName { get; set; }

        public string ConcurrencyStamp { get; set; }

        /// <summary>
        /// These are the join rows linking this role to the users who hold it.
        /// </summary>
        public ICollection<AspNetUserRole> AspNetUserRoles { get; set; }
    }
}
