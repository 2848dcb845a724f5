/*
 * Stores the product's entities in SQLite. While services are configured, it registers the
 * DbContext and, for each entity type, the generic repository interfaces. At application start it
 * creates the schema, which depends on that registration having already run.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>
/// Stores every entity in SQLite through <see cref="XTimeDbContext"/>, gives each entity the
/// generic repositories, and creates the schema on start.
/// </summary>
[DependsOn(typeof(AbpEntityFrameworkCoreModule), typeof(StoreApplicationModule))]
public class XTimeEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Without a "Default" connection string, a file xtime.db relative to the working directory
        // is used.
        var connectionString = context.Services.GetConfiguration().GetConnectionString("Default") ?? "Data Source=xtime.db";
        context.Services.AddAbpDbContext<XTimeDbContext>(options => options.UseSqlite(connectionString));
        foreach (var entity in XTimeDbContext.EntityTypes)
        {
            // The key type comes from IEntity<TKey>: Stores, an AggregateRoot<Guid>, gives Guid,
            // while an entity without that interface gives null.
            var key = entity.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>))?.GetGenericArguments()[0];
            // A keyless entity gets the two-argument repository, and a keyed one gets the
            // three-argument repository.
            var implementation = key == null
                ? typeof(EfCoreRepository<,>).MakeGenericType(typeof(XTimeDbContext), entity)
                : typeof(EfCoreRepository<,,>).MakeGenericType(typeof(XTimeDbContext), entity, key);
            // Every entity is registered under the key-less interfaces, each registration building
            // a new transient repository.
            foreach (var service in new[] { typeof(IRepository<>), typeof(IReadOnlyRepository<>), typeof(IBasicRepository<>) })
                context.Services.AddTransient(service.MakeGenericType(entity), implementation);
            // The keyed interfaces exist only when a key type was found.
            if (key != null)
            {
                context.Services.AddTransient(typeof(IRepository<,>).MakeGenericType(entity, key), implementation);
                context.Services.AddTransient(typeof(IBasicRepository<,>).MakeGenericType(entity, key), implementation);
                context.Services.AddTransient(typeof(IReadOnlyRepository<,>).MakeGenericType(entity, key), implementation);
            }
        }
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // The context is resolved in a scope of its own and disposed with it.
        using var scope = context.ServiceProvider.CreateScope();
        // EnsureCreated builds the schema only for a missing database and leaves an existing one
        // unchanged.
        scope.ServiceProvider.GetRequiredService<XTimeDbContext>().Database.EnsureCreated();
    }
}
