/*
 * Sets up an ABP application service whose shown body is only dependency wiring. The constructor
 * receives nine collaborators: the shop-goods application service plus eight repositories for
 * store goods, store users, stores, sites, channels, goods, SKUs and goods categories. It keeps
 * each one in a readonly field.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Shop.Goods;
using Microsoft.EntityFrameworkCore;
using QuaviNia.XTime.Site.Site;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// Deriving from ApplicationService brings in the ABP base members such as ObjectMapper and
    /// CurrentUser, and implementing IStoreGoodsAdminAppService lets callers resolve the class
    /// through that interface.
    /// </summary>
    public class StoreGoodsAdminAppService : ApplicationService, IStoreGoodsAdminAppService
    {
        private readonly IStoreGoodsRepository _storeGoodsRepository;
        private readonly IShopGoodsAdminAppService _shopGoodsAdminAppService;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IStoresRepository _storesRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IChannelsRepository _channelsRepository;
        /// <summary>
        /// This field uses the same Shop.Goods qualification as the goods repository below.
        /// </summary>
        private readonly Shop.Goods.IGoodsSkuRepository _goodsSkuRepository;
        /// <summary>
        /// Qualified as Shop.Goods: within this namespace a bare Goods is the store-goods entity,
        /// not the Shop goods namespace.
        /// </summary>
        private readonly Shop.Goods.IGoodsRepository _goodsRepository;
        private readonly IGoodsCategoriesRepository _goodsCategoriesRepository;

        /// <summary>
        /// The dependency-injection container supplies every argument, and none is checked for
        /// null, so a missing registration fails when the service is resolved.
        /// </summary>
        public StoreGoodsAdminAppService(
            IStoreGoodsRepository storeGoodsRepository, 
            IShopGoodsAdminAppService shopGoodsAdminAppService, 
            IStoreUsersRepository storeUsersRepository, 
            IStoresRepository storesRepository,
            ISitesRepository sitesRepository,
            IChannelsRepository channelsRepository, 
            Shop.Goods.IGoodsSkuRepository goodsSkuRepository,
            Shop.Goods.IGoodsRepository goodsRepository,
            IGoodsCategoriesRepository goodsCategoriesRepository)
        {
            _storeGoodsRepository = storeGoodsRepository;
            _shopGoodsAdminAppService = shopGoodsAdminAppService;
            _storeUsersRepository = storeUsersRepository;
            _storesRepository = storesRepository;
            _sitesRepository = sitesRepository;
            _channelsRepository = channelsRepository;
            _goodsSkuRepository = goodsSkuRepository;
            _goodsRepository = goodsRepository;
            _goodsCategoriesRepository = goodsCategoriesRepository;
        }
    }
}
