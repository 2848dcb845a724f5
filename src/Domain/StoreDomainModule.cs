using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Common.Helper;
using Volo.Abp.Modularity;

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
}
