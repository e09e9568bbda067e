using System.ComponentModel.DataAnnotations;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// One role given to one user; the pair is the key.
    /// </summary>
    public partial class AspNetUserRole
    {
        [Key]
        public string UserId { get; set; }

        [Key]
        public string RoleId { get; set; }

        public AspNetUser AspNetUser { get; set; }

        public AspNetRole AspNetRole { get; set; }
    }
}
