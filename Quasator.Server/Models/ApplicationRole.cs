/*
 * An Identity role extended with the application users who hold it.
 */
using Microsoft.AspNetCore.Identity;

namespace Quasator.Server.Models
{
    public partial class ApplicationRole : IdentityRole
    {
        public ICollection<ApplicationUser> Users { get; set; }
    }
}
