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
        PreConfigure<AbpAspNetCoreMvcOptions>(options => options.ConventionalControllers.Create(typeof(StoreApplicationModule).Assembly));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        context.GetApplicationBuilder().UseAbpStandIns();
    }
}
