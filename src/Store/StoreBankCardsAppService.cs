/*
 * Keeps the store bank-card repository from dependency injection; the class adds no methods beyond
 * its constructor.
 */
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// 门店银行卡服务
/// </summary>
public class StoreBankCardsAppService : StoreAppService, IStoreBankCardsAppService
{
    private readonly IStoreBankCardsRepository _repository;

    public StoreBankCardsAppService(IStoreBankCardsRepository repository)
    {
        _repository = repository;
    }
}
