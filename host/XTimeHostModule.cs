using QuaviNia.XTime.Store;
using QuaviNia.XTime.Store.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Store.Host;

/// <summary>
/// The web host: the Store application, its database, and every app service served over HTTP.
/// </summary>
[DependsOn(typeof(StoreApplicationModule), typeof(XTimeEntityFrameworkCoreModule), typeof(AbpAspNetCoreMvcModule))]
public class XTimeHostModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // The Store module's app services are served; the other modules' parts in the assembly
        // are only called by them.
        PreConfigure<AbpAspNetCoreMvcOptions>(options => options.ConventionalControllers.Create(typeof(StoreApplicationModule).Assembly,
            setting => setting.TypePredicate = type => type.Namespace?.StartsWith("QuaviNia.XTime.Store") == true));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        context.GetApplicationBuilder().UseAbpStandIns();
    }
}
