using System.ComponentModel.DataAnnotations;

namespace Quasator.Server.Models.quasator
{
    /// <summary>
    /// Row of the Identity users table as the data API sees it. The password hash and the security
    /// stamp are left unmapped, so they never leave the server through this set.
    /// </summary>
    public partial class AspNetUser
    {
        [Key]
        public string Id { get; set; }

        public string UserName { get; set; }

        public string NormalizedUserName { get; set; }

        public string Email { get; set; }

        public string NormalizedEmail { get; set; }

        public bool EmailConfirmed { get; set; }

        public string ConcurrencyStamp { get; set; }

        public string PhoneNumber { get; set; }

        public bool PhoneNumberConfirmed { get; set; }

        public bool TwoFactorEnabled { get; set; }

        public DateTimeOffset? LockoutEnd { get; set; }

        public bool LockoutEnabled { get; set; }

        public int AccessFailedCount { get; set; }

        public ICollection<Event> Events { get; set; }

        public ICollection<EventAction> EventActions { get; set; }

        public ICollection<AspNetUserRole> AspNetUserRoles { get; set; }
    }
}
