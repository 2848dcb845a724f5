using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Common.Helper;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store;

/// <summary>
/// The Store module's domain: entities, repositories and managers.
/// </summary>
public class StoreDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Static callers read the host's settings through ConfigHelper.
        ConfigHelper.Configuration = context.Services.GetConfiguration();
    }

    /// <summary>
    /// Seeds the store roles for the host on start and for each tenant when a request of it is
    /// first seen (tenants come from the __tenant header, with no tenant store to seed them on
    /// creation).
    /// </summary>
    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        var seeder = context.ServiceProvider.GetRequiredService<StoreRolesDataSeeder>();
        context.ServiceProvider.GetService<IObjectAccessor<IApplicationBuilder>>()?.Value?.Use(async (http, next) =>
        {
            if (Guid.TryParse(http.Request.Headers["__tenant"].ToString(), out var tenantId))
            {
                await seeder.SeedAsync(tenantId).ConfigureAwait(false);
            }
            await next(http).ConfigureAwait(false);
        });
    }

    /// <summary>The host's roles, once the database exists.</summary>
    public override void OnPostApplicationInitialization(ApplicationInitializationContext context)
        => context.ServiceProvider.GetRequiredService<StoreRolesDataSeeder>().SeedAsync(null).GetAwaiter().GetResult();
}

/// <summary>
/// Makes sure the roles the store accounts get (StoreCustomer, StoreManager) exist in a tenant.
/// </summary>
public class StoreRolesDataSeeder(IServiceScopeFactory scopeFactory) : ISingletonDependency
{
    /// <summary>The roles every tenant has.</summary>
    public static readonly string[] RoleNames = { "StoreCustomer", "StoreManager" };

    private readonly HashSet<Guid?> _seeded = new();
    private readonly SemaphoreSlim _lock = new(1, 1);

    /// <summary>Creates the missing store roles of the tenant (null: the host), once per tenant.</summary>
    public async Task SeedAsync(Guid? tenantId)
    {
        await _lock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_seeded.Contains(tenantId)) return;
            using var scope = scopeFactory.CreateScope();
            using (scope.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(tenantId))
            {
                var roles = scope.ServiceProvider.GetRequiredService<IIdentityRoleRepository>();
                var existing = (await roles.GetListAsync().ConfigureAwait(false)).Select(r => r.Name).ToList();
                foreach (var name in RoleNames.Where(n => !existing.Contains(n, StringComparer.OrdinalIgnoreCase)))
                {
                    await roles.InsertAsync(new IdentityRole(Guid.NewGuid(), name, tenantId), autoSave: true).ConfigureAwait(false);
                }
            }
            _seeded.Add(tenantId);
        }
        finally
        {
            _lock.Release();
        }
    }
}
