using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Personage;

/// <summary>
/// PersonageApplication module of the product, as far as the Store module calls it.
/// </summary>
public class PersonageApplicationModule : AbpModule
{
}
