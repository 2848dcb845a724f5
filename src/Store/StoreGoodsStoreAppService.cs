/*
 * Lets a store user manage and list shop goods, limited to the goods linked to that user's store.
 * Every method first finds the store-user row for CurrentUser.Id. The single-goods methods, apart
 * from create, also require a store-goods link row for the goods id and that store before passing
 * the call to the shop goods admin service. Create and update also save a per-SKU divide-accounts
 * config as JSON on the link row. They key it by the SKU ids the shop service returns, matched on
 * Specifications, and GetGoodsAsync copies it back onto the SKUs. The two paged queries join link
 * rows with goods, filter by the input site and channel codes, and can mark SKUs that
 * CheckMarketingGoodSku reports for a marketing time window.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Goods.Admin.Dto;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Store.Store.Dtos;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// Store商品服务
    /// </summary>
    public class StoreGoodsStoreAppService : ApplicationService, IStoreGoodsStoreAppService
    {
        /// <summary>
        /// Logger used only by GetGoodsPageAsync, which logs and then rethrows any failure.
        /// </summary>
        private readonly ILogger<StoreGoodsAdminAppService> _logger;
        /// <summary>
        /// Link rows that tie a goods id to a store id. Each also carries the serialized
        /// divide-accounts config in Config.
        /// </summary>
        private readonly IStoreGoodsRepository _storeGoodsRepository;
        /// <summary>
        /// Shop-level goods service that does the actual goods work. This class only checks store
        /// ownership and handles the store config around its calls.
        /// </summary>
        private readonly IShopGoodsAdminAppService _shopGoodsAdminAppService;
        /// <summary>
        /// Maps a platform user id to a store user record, whose StoreId scopes every query here.
        /// </summary>
        private readonly IStoreUsersRepository _storeUsersRepository;
        /// <summary>
        /// Used only to confirm that the store user's store exists before the paged queries.
        /// </summary>
        private readonly IStoresRepository _storesRepository;
        /// <summary>
        /// Sites and channels are looked up by code only to check that they exist. The filters
        /// later compare the input codes directly.
        /// </summary>
        private readonly ISitesRepository _sitesRepository;
        private readonly IChannelsRepository _channelsRepository;
        /// <summary>
        /// Read directly by the paged queries; single-goods SKU data comes through the shop service
        /// instead.
        /// </summary>
        private readonly IGoodsSkuRepository _goodsSkuRepository;
        private readonly IGoodsRepository _goodsRepository;
        private readonly IGoodsCategoriesRepository _goodsCategoriesRepository;
        /// <summary>
        /// Dependencies are injected by the container; the constructor only stores them.
        /// </summary>
        public StoreGoodsStoreAppService(IStoreGoodsRepository storeGoodsRepository,
            IShopGoodsAdminAppService shopGoodsAdminAppService,
            IStoreUsersRepository storeUsersRepository,
            ILogger<StoreGoodsAdminAppService> logger,
            IStoresRepository storesRepository,
            ISitesRepository sitesRepository,
            IChannelsRepository channelsRepository,
            IGoodsSkuRepository goodsSkuRepository,
            IGoodsRepository goodsRepository,
            IGoodsCategoriesRepository goodsCategoriesRepository)
        {
            _storeGoodsRepository = storeGoodsRepository;
            _shopGoodsAdminAppService = shopGoodsAdminAppService;
            _storeUsersRepository = storeUsersRepository;
            _logger = logger;
            _storesRepository = storesRepository;
            _sitesRepository = sitesRepository;
            _channelsRepository = channelsRepository;
            _goodsSkuRepository = goodsSkuRepository;
            _goodsRepository = goodsRepository;
            _goodsCategoriesRepository = goodsCategoriesRepository;
        }

        /// <summary>
        /// 修改上下架状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<GoodsCreateUpdateResponseDto> UpdateGoodsStatusAsync(Guid id, GoodsStatusRequestDto input)
        {
            GoodsCreateUpdateResponseDto response = new GoodsCreateUpdateResponseDto();
            // Takes the first store-user row for the current user. If none matches, the request
            // fails before any goods lookup.
            Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // Ownership check: the goods must be linked to this user's store. A goods that exists
            // in the shop but belongs to another store is reported as not existing, the same as a
            // missing one.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // The status input goes to the shop service unchanged; this method adds only the store
            // check.
            response = await _shopGoodsAdminAppService.UpdateGoodsStatusAsync(id, input).ConfigureAwait(false);
            return response;
        }


        /// <summary>
        /// 获取商品的图文介绍
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<string> GetGoodsIntroduceAsync(Guid id)
        {
            string response = string.Empty;
            // Same lookup as in UpdateGoodsStatusAsync, written as a list fetch followed by taking
            // the first row in memory.
            var storeUserList = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            Users storeUser = storeUserList.FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // Ownership check as in the other single-goods methods: with no link row for this
            // store, the shop service is never called.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // Returns the shop service's introduction text as is.
            response = await _shopGoodsAdminAppService.GetGoodsIntroduceAsync(id).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// 获取门店商品详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<StoreGoodsDetailDto> GetGoodsAsync(Guid id)
        {
            StoreGoodsDetailDto response = new StoreGoodsDetailDto();
            // Resolves the caller's store; its StoreId scopes the link-row lookup below.
            var storeUserList = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            Users storeUser = storeUserList.FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // The link row found here is used twice: as the ownership proof and as the source of
            // the per-SKU config read below.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // The shop detail supplies all goods and SKU fields; the store DTO only adds
            // divide-accounts values on top of it.
            var responseShop = await _shopGoodsAdminAppService.GetGoodsAsync(id).ConfigureAwait(false);
            response = ObjectMapper.Map<GoodsDetailDto, StoreGoodsDetailDto>(responseShop);
            // Config holds JSON written by CreateGoodsAsync or UpdateGoodsAsync: a DivideAccounts
            // list of entries with SKUId, type and value.
            StoreGoodsConfigDto config = JsonHelper.Deserialize<StoreGoodsConfigDto>(storeGoods.Config);
            // With no config or an empty list, the SKUs keep whatever divide-accounts values the
            // mapping gave them.
            if (config != null && config.DivideAccounts != null && config.DivideAccounts.Any())
            {
                // Each SKU takes the first config entry whose SKUId equals its SkuId. For example,
                // with entries for SKU A (type 1, value 10) only, SKU A gets 1 and 10 and SKU B is
                // left as mapped.
                response.GoodsSkus.ForEach(x =>
                {
                    StoreGoodsConfigDtoDivideAccounts? item = config.DivideAccounts.Where(s => s.SKUId == x.SkuId).FirstOrDefault();
                    if (item != null)
                    {
                        x.DivideAccountsType = item.DivideAccountsType;
                        x.DivideAccountsValue = item.DivideAccountsValue;
                    }
                });
            }
            return response;
        }


        /// <summary>
        /// 删除商品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<GoodsCreateUpdateResponseDto> DeleteGoodsAsync(Guid id)
        {
            GoodsCreateUpdateResponseDto response = new GoodsCreateUpdateResponseDto();
            // Same store-user resolution as the other single-goods methods.
            var storeUserList = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            Users storeUser = storeUserList.FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // The goods can be deleted only when it is linked to the caller's store.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // Only the shop service is called; this method does not change the store link row.
            response = await _shopGoodsAdminAppService.DeleteGoodsAsync(id).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// 修改商品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<GoodsCreateUpdateResponseDto> UpdateGoodsAsync(Guid id, StoreGoodsUpdateRequestDto input)
        {
            GoodsCreateUpdateResponseDto response = new GoodsCreateUpdateResponseDto();
            // Resolves the caller's store, which scopes both the ownership check and the later
            // config write.
            var storeUserList = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            Users storeUser = storeUserList.FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // The ownership check runs before any shop data changes, so an update to another
            // store's goods changes nothing.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // The store request is mapped to the shop request. The store-only divide-accounts
            // fields on each SKU are read from the original input below.
            var inputShop = ObjectMapper.Map<StoreGoodsUpdateRequestDto, GoodsUpdateRequestDto>(input);
            // The shop update runs first because its response lists the SKU ids after the update,
            // and the config is keyed by those ids.
            var response1 = await _shopGoodsAdminAppService.UpdateGoodsAsync(id, inputShop).ConfigureAwait(false);
            response = response1;
            // The config is built new from this input alone, so it fully replaces the stored
            // config. An SKU left out of the input loses its divide-accounts entry.
            StoreGoodsConfigDto config = new StoreGoodsConfigDto();
            input.GoodsSkus.ForEach(x =>
            {
                // An input SKU is matched to a returned SKU by equal Specifications text, taking
                // the first match. Two input SKUs with the same Specifications both resolve to the
                // same SkuId.
                Guid? skuId = response.SkuInfoDtos.Where(s => s.Specifications == x.Specifications).FirstOrDefault()?.SkuId;
                // An input SKU with no matching returned SKU, or one whose id is empty, is skipped
                // and gets no config entry.
                if (skuId == null || skuId == Guid.Empty)
                {
                }
                else
                {
                    config.DivideAccounts.Add(new StoreGoodsConfigDtoDivideAccounts()
                    {
                        DivideAccountsType = x.DivideAccountsType,
                        DivideAccountsValue = x.DivideAccountsValue,
                        SKUId = skuId.Value,
                    });
                }

            });
            // Reads the link row again so the new JSON can be written onto it.
            Goods goods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (goods != null)
            {
                // Overwrites the whole Config column with the config built above.
                goods.Config = JsonHelper.SerializeObject(config);
                await _storeGoodsRepository.UpdateAsync(goods).ConfigureAwait(false);

            }
            else
            {
                // When no link row is found, a new link for this store and the returned goods id
                // is passed to UpdateAsync with the serialized config.
                await _storeGoodsRepository.UpdateAsync(new Goods(storeUser.StoreId, response.GoodsId, JsonHelper.SerializeObject(config))).ConfigureAwait(false);
            }

            // The caller gets the shop service's response, including its SKU list.
            return response;
        }

        /// <summary>
        /// 新增商品
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<GoodsCreateUpdateResponseDto> CreateGoodsAsync(StoreGoodsCreateRequestDto input)
        {
            GoodsCreateUpdateResponseDto response = new GoodsCreateUpdateResponseDto();
            // Only the store user is checked here, because the goods does not exist yet and has no
            // link row.
            Users storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false)).FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // Mapped to the shop create request; divide-accounts values stay on the original input
            // for the config step.
            var inputShop = ObjectMapper.Map<StoreGoodsCreateRequestDto, GoodsCreateRequestDto>(input);
            // The shop create runs first because its GoodsId and SKU ids are needed to build the
            // link row.
            var response1 = await _shopGoodsAdminAppService.CreateGoodsAsync(inputShop).ConfigureAwait(false);
            response = response1;
            // When the shop service returns no response or an empty GoodsId, no link row is
            // written and the response is returned as is. Such goods then fail the store ownership
            // checks and the joins in the paged queries.
            if (response != null && response.GoodsId != Guid.Empty)
            {
                StoreGoodsConfigDto config = new StoreGoodsConfigDto();
                input.GoodsSkus.ForEach(x =>
                {
                    // Same matching as in UpdateGoodsAsync: the first returned SKU with equal
                    // Specifications provides the id for the config entry.
                    Guid? skuId = response.SkuInfoDtos.Where(s => s.Specifications == x.Specifications).FirstOrDefault()?.SkuId;
                    if (skuId == null || skuId == Guid.Empty)
                    {
                    }
                    else
                    {
                        config.DivideAccounts.Add(new StoreGoodsConfigDtoDivideAccounts()
                        {
                            DivideAccountsType = x.DivideAccountsType,
                            DivideAccountsValue = x.DivideAccountsValue,
                            SKUId = skuId.Value,
                        });
                    }
                });
                // Creates the link row that later store calls use as proof of ownership, with the
                // config stored as JSON.
                await _storeGoodsRepository.InsertAsync(new Goods(storeUser.StoreId, response.GoodsId, JsonHelper.SerializeObject(config))).ConfigureAwait(false);
            }
            return response;
        }

        /// <summary>
        /// 商品库存调整
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<GoodsCreateUpdateResponseDto> StockAdjustmentAsync(Guid id, GoodsStockAdjustmentRequestDto input)
        {
            GoodsCreateUpdateResponseDto response = new GoodsCreateUpdateResponseDto();
            // Store-user resolution as in the other single-goods methods.
            var storeUserList = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            Users storeUser = storeUserList.FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // The stock can be adjusted only for goods linked to the caller's store.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // The adjustment input goes to the shop service unchanged.
            response = await _shopGoodsAdminAppService.StockAdjustmentAsync(id, input).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// 修改商品推荐状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<GoodsCreateUpdateResponseDto> UpdateIsRecommendGoodsAsync(Guid id, GoodsIsRecommendRequestDto input)
        {
            GoodsCreateUpdateResponseDto response = new GoodsCreateUpdateResponseDto();
            // Store-user resolution as in the other single-goods methods.
            var storeUserList = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            Users storeUser = storeUserList.FirstOrDefault();
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException(nameof(storeUser));
            }
            // The recommend flag can be changed only for goods linked to the caller's store.
            Goods storeGoods = (await _storeGoodsRepository.GetListAsync(x => x.GoodsId == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false)).FirstOrDefault();
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // The recommend input goes to the shop service unchanged.
            response = await _shopGoodsAdminAppService.UpdateIsRecommendGoodsAsync(id, input).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Store分页获取商品列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        [UnitOfWork]
        public async Task<PagedResultDto<GoodsPageResponseDto>> GetGoodsPageAsync(GoodsPageRequestDto input)
        {
            var response = new PagedResultDto<GoodsPageResponseDto>();
            try
            {
                // Runs FirstOrDefault on the queryable, so the filter is part of the query instead
                // of loading every store-user row.
                var storeUser = (await _storeUsersRepository.GetQueryableAsync().ConfigureAwait(false)).FirstOrDefault(x => x.UserId == CurrentUser.Id);
                if (storeUser == null)
                    throw new DataNotExistsErrorException(nameof(storeUser));
                // The store id from the store user must match an existing store. Its Id then
                // filters the link rows.
                var store = (await _storesRepository.FindAsync(x => x.Id == storeUser.StoreId).ConfigureAwait(false));
                if (store == null)
                    throw new DataNotExistsErrorException(nameof(store));
                // Site and channel only need to exist. A missing code raises the not-exists error
                // before any goods query runs.
                var site = (await _sitesRepository.FindAsync(x => x.Code == input.SiteCode).ConfigureAwait(false));
                if (site == null)
                    throw new DataNotExistsErrorException(nameof(site));
                var channel = (await _channelsRepository.FindAsync(x => x.Code == input.ChannelCode).ConfigureAwait(false));
                if (channel == null)
                    throw new DataNotExistsErrorException(nameof(channel));

                //自定义分页
                PagedAndSortedResultRequestDto pageable = new PagedAndSortedResultRequestDto()
                {
                    MaxResultCount = input.PageSize,
                    SkipCount = input.GetSkipCount()
                };
                // These three queryables are composed into a single query; nothing runs until
                // ToList or Count.
                var storeGoodsQuery = (await _storeGoodsRepository.GetQueryableAsync().ConfigureAwait(false));
                var goodsQuery = await _goodsRepository.GetQueryableAsync().ConfigureAwait(false);
                var goodsCategoriesQuery = await _goodsCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);
                // Distinct goods ids from category rows, limited to one category when CategoryId
                // is set and non-empty. Because the join below is an inner join, goods with no
                // category row are left out even when no category filter is given. Distinct keeps
                // goods in several categories from showing up more than once.
                var goodsCategories = goodsCategoriesQuery.WhereIf(input.CategoryId != null && input.CategoryId != Guid.Empty, x => x.CategoryId == input.CategoryId).Select(gc => new { goodsId = gc.GoodsId }).Distinct();
                //获取分页
                var query1 = storeGoodsQuery.Join(goodsQuery, storeGoods => storeGoods.GoodsId, goods => goods.Id, (storeGoods, goods) => new { storeGoods, goods })
    .Join(goodsCategories, h => h.goods.Id, gc => gc.goodsId, (h, gc) => new { goods = h.goods, storeGoods = h.storeGoods })
    .Where(x => x.storeGoods.StoreId == store.Id
    && x.goods.ChannelCode == input.ChannelCode
    && x.goods.SiteCode == input.SiteCode)
    .WhereIf(!String.IsNullOrEmpty(input.Keyword), x => x.goods.Name.Contains(input.Keyword))
    .WhereIf(input.Type != null, x => x.goods.Type == (int?)input.Type)
    .WhereIf(input.Status != null, x => x.goods.Status == (int?)input.Status)
    .WhereIf(input.IsRecommend != null, x => x.goods.IsRecommend == input.IsRecommend)
    .WhereIf(input.IsGift != null, x => x.goods.IsGift == input.IsGift);
                // Newest goods first; paging is applied in the query before projection. Only the
                // goods on the current page are enriched with SKUs below.
                var items = query1.OrderByDescending(x => x.goods.CreationTime).PageBy(pageable).Select(x => new GoodsPageResponseDto
                {
                    GoodsId = x.goods.Id,
                    Thumb = x.goods.Thumb,
                    Name = x.goods.Name,
                    Type = x.goods.Type,
                    Price = x.goods.Price,
                    Status = x.goods.Status,
                    IsRecommend = x.goods.IsRecommend,
                }).ToList();
                // SKU enrichment runs only when the page has goods, so an empty page makes no SKU
                // or marketing calls.
                if (items.Any())
                {
                    var goodIds = items.Select(x => x.GoodsId).ToList();
                    // One query loads the SKUs of every goods on the page, which avoids a query
                    // per goods.
                    var goodsSkuList = await _goodsSkuRepository.GetListAsync(s => goodIds.Contains(s.GoodsId)).ConfigureAwait(false);
                    // Starts empty, so no SKU is marked when the marketing check is skipped.
                    List<(Guid goodsSkuId, Guid marketingId)> marketingGoodSkuIds = new List<(Guid goodsSkuId, Guid marketingId)>();
                    // Marketing marking needs SKUs and both ends of the window; with either time
                    // missing, no SKU is marked.
                    if (goodsSkuList.Any() && input.MarketingStartTime != null && input.MarketingEndTime != null)
                    {
                        var goodsSkuIds = goodsSkuList.Select(x => x.Id).ToList();
                        marketingGoodSkuIds = await _shopGoodsAdminAppService.CheckMarketingGoodSku(input.MarketingStartTime.Value, input.MarketingEndTime.Value, goodsSkuIds).ConfigureAwait(false);
                    }

                    items.ForEach(x =>
                    {
                        // Picks in memory the SKUs that belong to this goods from the list loaded
                        // above.
                        var list = goodsSkuList.Where(s => x.GoodsId == s.GoodsId).ToList();
                        // Goods with no SKUs keep the GoodSku value the projection left them.
                        if (list.Any())
                        {
                            List<GoodSkuDto> goodSkus = new List<GoodSkuDto>();
                            foreach (var item in list)
                            {
                                GoodSkuDto goodSku = new GoodSkuDto
                                {
                                    GoodsName = x.Name,
                                    Price = item.Price,
                                    SkuId = item.Id,
                                    Specifications = item.Specifications,
                                    Stock = item.Stock,
                                    Thumb = item.Thumb
                                };
                                (Guid goodsSkuId, Guid marketingId) tuple = marketingGoodSkuIds.Where(m => m.goodsSkuId == item.Id).FirstOrDefault();
                                // An SKU is marked only when both ids are non-empty, so the
                                // default tuple never marks an SKU.
                                if (tuple.goodsSkuId != Guid.Empty && tuple.marketingId != Guid.Empty)
                                {
                                    goodSku.IsMarketing = true;
                                    goodSku.MarketingId = tuple.marketingId;
                                }
                                goodSkus.Add(goodSku);
                            }
                            // Replaces the goods' SKU list with the SKUs built above, all of the
                            // same goods.
                            x.GoodSku = goodSkus;
                        }
                    }
                    );
                }
                // A separate count over the same filtered join without paging. It gives the total
                // across all pages, not the page size.
                var totalCount = query1.Count();

                // The paged result pairs the total with only the current page's items.
                response = new PagedResultDto<GoodsPageResponseDto>(totalCount, items);
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown with throw; so the caller still gets the
                // original exception and stack trace.
                _logger.LogError(e, "Store分页获取商品列表异常！");
                throw;
            }
            return response;
        }


        /// <summary>
        /// Store分页获取商品SKU列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<PagedResultDto<GoodsSkuPageResponseDto>> GoodsSkuPageAsync(GoodsSkuPageRequestDto input)
        {
            var response = new PagedResultDto<GoodsSkuPageResponseDto>();
            // Same store-user and store resolution as in GetGoodsPageAsync.
            var storeUser = (await _storeUsersRepository.GetQueryableAsync().ConfigureAwait(false)).FirstOrDefault(x => x.UserId == CurrentUser.Id);
            if (storeUser == null)
                throw new DataNotExistsErrorException(nameof(storeUser));
            var store = await _storesRepository.FindAsync(x => x.Id == storeUser.StoreId).ConfigureAwait(false);
            if (store == null)
                throw new DataNotExistsErrorException(nameof(store));
            // Only existence is checked; the query filters on the input codes themselves.
            if (await _sitesRepository.FindAsync(x => x.Code == input.SiteCode).ConfigureAwait(false) == null)
                throw new DataNotExistsErrorException("site");
            if (await _channelsRepository.FindAsync(x => x.Code == input.ChannelCode).ConfigureAwait(false) == null)
                throw new DataNotExistsErrorException("channel");

            // One row per SKU of the store's goods in the site and channel, newest goods first.
            var goodsCategoriesQuery = await _goodsCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);
            // One row per SKU of each goods linked to this store. The category filter is an Any
            // subquery, not a join, so a goods in several categories gives no duplicate rows. With
            // no CategoryId, goods without any category row are still included.
            var query = (await _storeGoodsRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.StoreId == store.Id)
                .Join(await _goodsRepository.GetQueryableAsync().ConfigureAwait(false), storeGoods => storeGoods.GoodsId, goods => goods.Id, (storeGoods, goods) => goods)
                .Join(await _goodsSkuRepository.GetQueryableAsync().ConfigureAwait(false), goods => goods.Id, sku => sku.GoodsId, (goods, sku) => new { goods, sku })
                .Where(x => x.goods.SiteCode == input.SiteCode && x.goods.ChannelCode == input.ChannelCode)
                .WhereIf(input.CategoryId != null && input.CategoryId != Guid.Empty, x => goodsCategoriesQuery.Any(c => c.GoodsId == x.goods.Id && c.CategoryId == input.CategoryId))
                .WhereIf(!String.IsNullOrEmpty(input.Keyword), x => x.goods.Name.Contains(input.Keyword) || x.sku.Specifications.Contains(input.Keyword))
                .WhereIf(input.Status != null, x => x.goods.Status == input.Status);
            // The total counts every matching SKU row and is taken before Skip and Take.
            var totalCount = query.Count();
            // Newest goods come first, and within a goods its SKUs follow in Sort order. For
            // example, a newer goods with SKUs sorted 2, 1, 3 lists its SKUs in order 1, 2, 3
            // before any SKU of an older goods.
            var items = query.OrderByDescending(x => x.goods.CreationTime).ThenBy(x => x.sku.Sort)
                .Skip(input.GetSkipCount()).Take(input.PageSize)
                .Select(x => new GoodsSkuPageResponseDto
                {
                    GoodsId = x.goods.Id,
                    GoodsName = x.goods.Name,
                    SkuId = x.sku.Id,
                    Specifications = x.sku.Specifications,
                    Price = x.sku.Price,
                    Stock = x.sku.Stock,
                    Thumb = x.sku.Thumb
                }).ToList();
            // As on the goods page: SKUs are marked only when both window ends are given.
            if (items.Any() && input.MarketingStartTime != null && input.MarketingEndTime != null)
            {
                // Only the SKU ids on the current page are sent to the marketing check.
                var marketingGoodSkuIds = await _shopGoodsAdminAppService.CheckMarketingGoodSku(input.MarketingStartTime.Value, input.MarketingEndTime.Value, items.Select(x => x.SkuId).ToList()).ConfigureAwait(false);
                foreach (var item in items)
                {
                    (Guid goodsSkuId, Guid marketingId) tuple = marketingGoodSkuIds.FirstOrDefault(m => m.goodsSkuId == item.SkuId);
                    // Same rule as the goods page: the default tuple returned when nothing matches
                    // has empty ids and leaves the SKU unmarked.
                    if (tuple.goodsSkuId != Guid.Empty && tuple.marketingId != Guid.Empty)
                    {
                        item.IsMarketing = true;
                        item.MarketingId = tuple.marketingId;
                    }
                }
            }
            // The result pairs the total SKU row count with the page's items.
            response = new PagedResultDto<GoodsSkuPageResponseDto>(totalCount, items);
            return response;
        }
    }

}
