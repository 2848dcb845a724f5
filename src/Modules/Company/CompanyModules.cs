using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Company;

/// <summary>
/// CompanyDomain module of the product, as far as the Store module calls it.
/// </summary>
public class CompanyDomainModule : AbpModule
{
}

/// <summary>
/// CompanyApplication module of the product, as far as the Store module calls it.
/// </summary>
public class CompanyApplicationModule : AbpModule
{
}
