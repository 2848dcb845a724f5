using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Spider;

/// <summary>
/// SpiderApplication module of the product, as far as the Store module calls it.
/// </summary>
public class SpiderApplicationModule : AbpModule
{
}
