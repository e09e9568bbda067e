/*
 * Describes the application's SQL Server schema to Entity Framework Core. OnModelCreating first
 * sets the composite key of the user-role link. It then wires each relationship with an explicit
 * foreign key and principal key, gives CreatedAt a server-side default, and pins date columns to
 * fixed SQL types. ConfigureConventions registers a custom model convention. The DbSet properties
 * are the entry points that queries and SaveChanges go through.
 */
using Microsoft.EntityFrameworkCore;
using Quasator.Server.Models.quasator;

namespace Quasator.Server.Data
{
    public class quasatorContext : DbContext
    {
        /// <summary>
        /// Constructor with no options: no database provider or connection is set on this path.
        /// </summary>
        public quasatorContext()
        {
        }

        /// <summary>
        /// Dependency injection uses this constructor; the options carry the provider and
        /// connection string, and the base class stores them for every query and save.
        /// </summary>
        public quasatorContext(DbContextOptions<quasatorContext> options): base(options)
        {
        }

        /// <summary>
        /// The model is built once and cached for later instances, so edits here take effect only
        /// on a new process or model build.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Runs the base configuration first, so the explicit mappings below override anything
            // it sets.
            base.OnModelCreating(builder);

            // A user-role pair is identified by both ids together: a user can hold a given role
            // only once, and adding the same pair twice conflicts on the key.
            builder.Entity<AspNetUserRole>().HasKey(table => new 
			{
			table.UserId, 
			table.RoleId
			});

            // Each block names the foreign-key property and the principal key explicitly, so the
            // mapping does not depend on property-name conventions. Here Event.CreatedBy points at
            // AspNetUser.Id.
            builder.Entity<Event>()
                .HasOne(i => i.AspNetUser)
                .WithMany(i => i.Events)
                .HasForeignKey(i => i.CreatedBy)
                .HasPrincipalKey(i => i.Id);
                
            // The navigation carries a trailing 1 because the foreign-key property already uses
            // the name PoliDivEntity.
            builder.Entity<Event>()
                .HasOne(i => i.PoliDivEntity1)
                .WithMany(i => i.Events)
                .HasForeignKey(i => i.PoliDivEntity)
                .HasPrincipalKey(i => i.Id);
                
            // Event also references PoliDiv directly, separate from the PoliDivEntity link above.
            builder.Entity<Event>()
                .HasOne(i => i.PoliDiv)
                .WithMany(i => i.Events)
                .HasForeignKey(i => i.PoliDivId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<Event>()
                .HasOne(i => i.Status)
                .WithMany(i => i.Events)
                .HasForeignKey(i => i.StatusId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<Event>()
                .HasOne(i => i.TypeOfEvent)
                .WithMany(i => i.Events)
                .HasForeignKey(i => i.TypeOfEventId)
                .HasPrincipalKey(i => i.Id);
                
            // EventAction mirrors Event's creator link, so each user has both Events and
            // EventActions collections.
            builder.Entity<EventAction>()
                .HasOne(i => i.AspNetUser)
                .WithMany(i => i.EventActions)
                .HasForeignKey(i => i.CreatedBy)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<EventAction>()
                .HasOne(i => i.Event)
                .WithMany(i => i.EventActions)
                .HasForeignKey(i => i.EventId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<EventAction>()
                .HasOne(i => i.File)
                .WithMany(i => i.EventActions)
                .HasForeignKey(i => i.FileId)
                .HasPrincipalKey(i => i.Id);
                
            // Status is referenced twice by EventAction. Each reference needs its own navigation
            // pair (Status/EventActions and Status1/EventActions1), or the two relationships could
            // not be told apart. For example, an action moving an event from status 2 to 5 stores
            // StatusIdOld = 2 and StatusId = 5.
            builder.Entity<EventAction>()
                .HasOne(i => i.Status)
                .WithMany(i => i.EventActions)
                .HasForeignKey(i => i.StatusId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<EventAction>()
                .HasOne(i => i.Status1)
                .WithMany(i => i.EventActions1)
                .HasForeignKey(i => i.StatusIdOld)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<EventAction>()
                .HasOne(i => i.TypeOfAction)
                .WithMany(i => i.EventActions)
                .HasForeignKey(i => i.TypeOfActionId)
                .HasPrincipalKey(i => i.Id);
                
            // EventFile pairs an event with a file through two one-to-many links, giving a
            // many-to-many relation between them.
            builder.Entity<EventFile>()
                .HasOne(i => i.Event)
                .WithMany(i => i.EventFiles)
                .HasForeignKey(i => i.EventId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<EventFile>()
                .HasOne(i => i.File)
                .WithMany(i => i.EventFiles)
                .HasForeignKey(i => i.FileId)
                .HasPrincipalKey(i => i.Id);
                
            // PoliDiv refers to itself through ParentId, so divisions form a tree; PoliDivs1 holds
            // the children of a node.
            builder.Entity<PoliDiv>()
                .HasOne(i => i.PoliDiv1)
                .WithMany(i => i.PoliDivs1)
                .HasForeignKey(i => i.ParentId)
                .HasPrincipalKey(i => i.Id);
                
            // PoliDivEntity forms its own tree in the same way and also belongs to a PoliDiv
            // below.
            builder.Entity<PoliDivEntity>()
                .HasOne(i => i.PoliDivEntity1)
                .WithMany(i => i.PoliDivEntities1)
                .HasForeignKey(i => i.ParentId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<PoliDivEntity>()
                .HasOne(i => i.PoliDiv)
                .WithMany(i => i.PoliDivEntities)
                .HasForeignKey(i => i.PoliDivId)
                .HasPrincipalKey(i => i.Id);
                
            // Together with the composite key above, these two links make AspNetUserRole the join
            // between users and roles.
            builder.Entity<AspNetUserRole>()
                .HasOne(i => i.AspNetRole)
                .WithMany(i => i.AspNetUserRoles)
                .HasForeignKey(i => i.RoleId)
                .HasPrincipalKey(i => i.Id);
                
            builder.Entity<AspNetUserRole>()
                .HasOne(i => i.AspNetUser)
                .WithMany(i => i.AspNetUserRoles)
                .HasForeignKey(i => i.UserId)
                .HasPrincipalKey(i => i.Id);
                
            // getdate() is evaluated by SQL Server at insert time. EF leaves the column out of the
            // INSERT when the property still holds its CLR default, so the database time is stored
            // instead.
            builder.Entity<Event>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<EventAction>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<EventFile>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                // File is written with its full name so it cannot be confused with System.IO.File.
                builder.Entity<Quasator.Server.Models.quasator.File>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<PoliDiv>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<PoliDivEntity>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<Status>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<TypeOfAction>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");

                builder.Entity<TypeOfEvent>()
                   .Property(p => p.CreatedAt)
                   .HasDefaultValueSql("(getdate())");



                // The datetime type rounds to about 3 ms, so a value read back can differ slightly
                // from what was written in .NET.
                builder.Entity<Event>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<Event>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                builder.Entity<EventAction>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<EventAction>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                // DeletedAt, ProcessedAt and AssignedByAt use the same datetime type as the audit
                // columns.
                builder.Entity<EventAction>()
                   .Property(p => p.DeletedAt)
                   .HasColumnType("datetime");

                builder.Entity<EventAction>()
                   .Property(p => p.ProcessedAt)
                   .HasColumnType("datetime");

                builder.Entity<EventAction>()
                   .Property(p => p.AssignedByAt)
                   .HasColumnType("datetime");

                builder.Entity<EventFile>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<EventFile>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                builder.Entity<Quasator.Server.Models.quasator.File>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<Quasator.Server.Models.quasator.File>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                // PoliDiv and PoliDivEntity carry the same four timestamps, and all are mapped to
                // datetime.
                builder.Entity<PoliDiv>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDiv>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDiv>()
                   .Property(p => p.DeletedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDiv>()
                   .Property(p => p.ProcessedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDivEntity>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDivEntity>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDivEntity>()
                   .Property(p => p.DeletedAt)
                   .HasColumnType("datetime");

                builder.Entity<PoliDivEntity>()
                   .Property(p => p.ProcessedAt)
                   .HasColumnType("datetime");

                // Status has no ProcessedAt mapping, unlike TypeOfAction below.
                builder.Entity<Status>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<Status>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                builder.Entity<Status>()
                   .Property(p => p.DeletedAt)
                   .HasColumnType("datetime");

                builder.Entity<TypeOfAction>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<TypeOfAction>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                builder.Entity<TypeOfAction>()
                   .Property(p => p.DeletedAt)
                   .HasColumnType("datetime");

                builder.Entity<TypeOfAction>()
                   .Property(p => p.ProcessedAt)
                   .HasColumnType("datetime");

                // TypeOfEvent maps only CreatedAt and UpdatedAt.
                builder.Entity<TypeOfEvent>()
                   .Property(p => p.CreatedAt)
                   .HasColumnType("datetime");

                builder.Entity<TypeOfEvent>()
                   .Property(p => p.UpdatedAt)
                   .HasColumnType("datetime");

                // datetimeoffset keeps the UTC offset along with the time of the lockout end.
                builder.Entity<AspNetUser>()
                   .Property(p => p.LockoutEnd)
                   .HasColumnType("datetimeoffset");
        }

        /// <summary>
        /// Each DbSet maps to a table; LINQ over it becomes SQL, and adding to it queues an insert
        /// for SaveChanges.
        /// </summary>
        public DbSet<Event> Events { get; set; }

        public DbSet<EventAction> EventActions { get; set; }

        public DbSet<EventFile> EventFiles { get; set; }

        /// <summary>
        /// The full name is needed here too, for the same reason as in the mapping above.
        /// </summary>
        public DbSet<Quasator.Server.Models.quasator.File> Files { get; set; }

        public DbSet<PoliDiv> PoliDivs { get; set; }

        public DbSet<PoliDivEntity> PoliDivEntities { get; set; }

        public DbSet<Status> Statuses { get; set; }

        public DbSet<TypeOfAction> TypeOfActions { get; set; }

        public DbSet<TypeOfEvent> TypeOfEvents { get; set; }

        /// <summary>
        /// The identity tables are mapped as ordinary entities, so roles and users can be joined
        /// with the application tables.
        /// </summary>
        public DbSet<AspNetUser> AspNetUsers { get; set; }

        public DbSet<AspNetRole> AspNetRoles { get; set; }

        public DbSet<AspNetUserRole> AspNetUserRoles { get; set; }

        /// <summary>
        /// ConfigureConventions is called before OnModelCreating, so the added convention takes
        /// part while the model is built. The factory lambda ignores the services argument it
        /// receives and creates a new convention instance.
        /// </summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
