using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Site;

/// <summary>
/// SiteDomain module of the product, as far as the Store module calls it.
/// </summary>
public class SiteDomainModule : AbpModule
{
}

/// <summary>
/// SiteApplicationContracts module of the product, as far as the Store module calls it.
/// </summary>
public class SiteApplicationContractsModule : AbpModule
{
}
