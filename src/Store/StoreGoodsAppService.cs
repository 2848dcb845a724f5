/*
 * Declares a store-goods application service on the StoreAppService base that holds only an
 * injected store-goods repository.
 */
namespace QuaviNia.XTime.Store.Store
{
    public class StoreGoodsAppService : StoreAppService, IStoreGoodsAppService
    {
        private readonly IStoreGoodsRepository _repository;
        public StoreGoodsAppService(IStoreGoodsRepository repository)
        {
            _repository = repository;
        }
    }
}
