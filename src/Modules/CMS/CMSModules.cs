using Volo.Abp.Modularity;

namespace QuaviNia.XTime.CMS;

/// <summary>
/// CMSApplication module of the product, as far as the Store module calls it.
/// </summary>
public class CMSApplicationModule : AbpModule
{
}
