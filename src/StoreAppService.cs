using QuaviNia.XTime.Store.Localization;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store;

public abstract class StoreAppService : ApplicationService
{
    /// <summary>
    /// Points text lookups at the store resource and object mapping at this module's mapper.
    /// </summary>
    protected StoreAppService()
    {
        LocalizationResource = typeof(StoreResource);
        ObjectMapperContext = typeof(StoreApplicationModule);
    }
}
