/*
 * Declares the Store application module for ABP. The DependsOn list makes ABP start each listed
 * module before this one, and ConfigureServices sets AutoMapper as this module's object mapper and
 * loads the mapping profiles in its assembly.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;
using QuaviNia.XTime.CMS;
using QuaviNia.XTime.Company;
using QuaviNia.XTime.Personage;
using QuaviNia.XTime.Shop;
using QuaviNia.XTime.Site;
using QuaviNia.XTime.Spider;
using QuaviNia.XTime.Wechat.API;

namespace QuaviNia.XTime.Store;

[DependsOn(
    typeof(StoreDomainModule),
    typeof(StoreApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule),
    typeof(SiteDomainModule),
    typeof(SiteApplicationContractsModule),
    typeof(ShopDomainModule),
    typeof(ShopApplicationModule),
    typeof(AbpIdentityApplicationContractsModule),
    typeof(AbpIdentityDomainModule),
    typeof(CompanyDomainModule),
    typeof(CompanyApplicationModule),
    typeof(CMSApplicationModule),
    typeof(APIApplicationModule),
    typeof(PersonageApplicationModule),
    typeof(SpiderApplicationModule)
    )]
public class StoreApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Registers an object mapper keyed to this module type. StoreAppService sets
        // ObjectMapperContext to the same type, so the ObjectMapper in derived services uses these
        // maps.
        context.Services.AddAutoMapperObjectMapper<StoreApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // Scans this module's assembly for AutoMapper profiles, which picks up
            // StorePublicApplicationAutoMapperProfile. With validate false, maps with unmapped
            // members do not fail at startup.
            options.AddMaps<StoreApplicationModule>(validate: false);
        });
    }
}
