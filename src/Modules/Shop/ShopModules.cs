using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Shop;

/// <summary>
/// ShopDomain module of the product, as far as the Store module calls it.
/// </summary>
public class ShopDomainModule : AbpModule
{
}

/// <summary>
/// ShopApplication module of the product, as far as the Store module calls it.
/// </summary>
public class ShopApplicationModule : AbpModule
{
}
