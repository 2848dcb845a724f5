using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Wechat.API;

/// <summary>
/// APIApplication module of the product, as far as the Store module calls it.
/// </summary>
public class APIApplicationModule : AbpModule
{
}
