/*
 * Keeps the store-attribute repository from dependency injection; the class adds no methods beyond
 * its constructor.
 */
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// 门店自定义属性服务
/// </summary>
public class StoreAttributesAppService : StoreAppService, IStoreAttributesAppService
{
    private readonly IStoreAttributesRepository _repository;

    public StoreAttributesAppService(IStoreAttributesRepository repository)
    {
        _repository = repository;
    }
}
