using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Store;

/// <summary>
/// The Store module's app-service interfaces and DTOs.
/// </summary>
public class StoreApplicationContractsModule : AbpModule
{
}
