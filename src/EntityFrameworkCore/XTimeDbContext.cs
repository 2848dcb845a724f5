using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>
/// The one database of the product: every entity of the product's modules and the identity
/// users, roles and organization units.
/// </summary>
public class XTimeDbContext(DbContextOptions<XTimeDbContext> options) : AbpDbContext<XTimeDbContext>(options)
{
    /// <summary>Every concrete entity class of the product and of the identity stand-in.</summary>
    public static IEnumerable<Type> EntityTypes =>
        typeof(XTimeDbContext).Assembly.GetTypes().Concat(typeof(IdentityUser).Assembly.GetTypes().Where(t => t.Namespace == typeof(IdentityUser).Namespace))
            .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(IEntity).IsAssignableFrom(t));

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Modules reuse class names (Categories, Articles, Users...): each clash gets its own table,
        // named after the namespace the class sits in.
        var clashes = EntityTypes.GroupBy(t => t.Name).Where(g => g.Count() > 1).SelectMany(g => g).ToHashSet();
        foreach (var type in EntityTypes)
        {
            var entity = modelBuilder.Entity(type);
            if (clashes.Contains(type)) entity.ToTable(type.Namespace!.Replace("QuaviNia.XTime.", "").Replace(".", "") + type.Name);
        }
        modelBuilder.Entity<IdentityUserRole>().HasKey(x => new { x.UserId, x.RoleId });
        modelBuilder.Entity<IdentityUserOrganizationUnit>().HasKey(x => new { x.UserId, x.OrganizationUnitId });
        modelBuilder.Entity<IdentityUser>().HasMany(x => x.Roles).WithOne().HasForeignKey(x => x.UserId);
        modelBuilder.Entity<IdentityUser>().HasMany(x => x.OrganizationUnits).WithOne().HasForeignKey(x => x.UserId);
        // Keys and shapes that conventions cannot find sit in IEntityTypeConfiguration classes beside the entities.
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(XTimeDbContext).Assembly);
        base.OnModelCreating(modelBuilder);
    }
}
