using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.AspNetCore.Identity;

namespace Quasator.Server.Models
{
    /// <summary>
    /// Identity user. Password, ConfirmPassword and Name are not stored: the pages bind the first
    /// two when an account is created or changed, and Name carries the signed-in user's name.
    /// </summary>
    public partial class ApplicationUser : IdentityUser
    {
        [NotMapped]
        public string Password { get; set; }

        [NotMapped]
        public string ConfirmPassword { get; set; }

        [NotMapped]
        public string Name { get; set; }

        public ICollection<ApplicationRole> Roles { get; set; }
    }
}
