using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Store;

/// <summary>
/// The Store module's domain: entities, repositories and managers.
/// </summary>
public class StoreDomainModule : AbpModule
{
}
