/*
 * Entity Framework context for ASP.NET Core Identity with custom user and role types and string
 * keys, adding a direct many-to-many link between users and roles.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Quasator.Server.Models;

namespace Quasator.Server.Data;
public class ApplicationIdentityDbContext: IdentityDbContext<ApplicationUser, ApplicationRole, string>
{
    public ApplicationIdentityDbContext(DbContextOptions<ApplicationIdentityDbContext> options) 
        : base(options){}
    public ApplicationIdentityDbContext(){}
    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base call runs first so the Identity entities, including the user-role join type,
        // are configured before the navigations are attached to them.
        base.OnModelCreating(builder);
        // Both navigation collections go through the standard user-role join table, so no second
        // link table is created.
        builder.Entity<ApplicationUser>()
            .HasMany(u => u.Roles)
            .WithMany(r => r.Users)
            .UsingEntity<IdentityUserRole<string>>();
    }
}
