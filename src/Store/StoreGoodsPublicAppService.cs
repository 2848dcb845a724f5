/*
 * Answers storefront goods queries scoped to one store: a paged SKU listing, plus goods detail,
 * lookup by SKU ids, lookup by SKU code, and SKU review pages. Every method first resolves the
 * store by id and throws DataNotExistsErrorException when a required record is missing. Every
 * method logs any exception and rethrows it. The listing builds one deferred query joining store
 * goods, goods and SKUs and applies filters, sorting, and coupon and marketing narrowing to it. It
 * then counts and pages that query, and loads equity card and marketing data only for the rows on
 * the page. The other four methods check that the store carries the goods, then hand the request
 * to the shop goods service.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using QuaviNia.XTime.Shop.Coupon;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Goods.Public.Dto;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Marketing.Dto.Public;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Store.Public.Dtos;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// Store商品
/// </summary>
/// <param name="logger"></param>
/// <param name="sitesRepository"></param>
/// <param name="channelRepository"></param>
/// <param name="storesRepository"></param>
/// <param name="storeGoodsRepository"></param>
/// <param name="goodsRepository"></param>
/// <param name="goodsSkuRepository"></param>
public class StoreGoodsPublicAppService(ILogger<StoreGoodsPublicAppService> logger,
    ISitesRepository sitesRepository,
    IChannelsRepository channelRepository,
    IStoresRepository storesRepository,
    IStoreGoodsRepository storeGoodsRepository,
    IGoodsRepository goodsRepository,
    IGoodsSkuRepository goodsSkuRepository,
    IGoodsCategoriesRepository goodsCategoriesRepository,
    IEquityCardsRepository equityCardsRepository,
    ICouponsRepository couponsRepository,
    ICouponsGoodsRepository couponsGoodsRepository,
    IMarketingRepository marketingRepository,
    IMarketingActivityGoodsRepository marketingActivityGoodsRepository,
    IOrderGoodsRepository orderGoodsRepository,
    IShopGoodsPublicAppService shopGoodsPublicAppService) : ApplicationService, IStoreGoodsPublicAppService
{
    /// <summary>
    /// Each field holds the matching primary-constructor argument. The shop goods service is the
    /// only collaborator that receives whole requests, and only after the store-ownership check
    /// passes.
    /// </summary>
    private readonly ILogger<StoreGoodsPublicAppService> _logger = logger;
    private readonly ISitesRepository _sitesRepository = sitesRepository;
    private readonly IChannelsRepository _channelRepository = channelRepository;
    private readonly IStoresRepository _storesRepository = storesRepository;
    private readonly IStoreGoodsRepository _storeGoodsRepository = storeGoodsRepository;
    private readonly IGoodsRepository _goodsRepository = goodsRepository;
    private readonly IGoodsSkuRepository _goodsSkuRepository = goodsSkuRepository;
    private readonly IGoodsCategoriesRepository _goodsCategoriesRepository = goodsCategoriesRepository;
    private readonly IEquityCardsRepository _equityCardsRepository = equityCardsRepository;
    private readonly ICouponsRepository _couponsRepository = couponsRepository;
    private readonly ICouponsGoodsRepository _couponsGoodsRepository = couponsGoodsRepository;
    private readonly IMarketingRepository _marketingRepository = marketingRepository;
    private readonly IMarketingActivityGoodsRepository _marketingActivityGoodsRepository = marketingActivityGoodsRepository;
    private readonly IOrderGoodsRepository _orderGoodsRepository = orderGoodsRepository;
    private readonly IShopGoodsPublicAppService _shopGoodsPublicAppService = shopGoodsPublicAppService;

    /// <summary>
    /// 商品Sku列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task<PagedResultDto<GoodSkuPageResponseDto>> GetGoodSkuPageAsync(StoreGoodSkuPageRequestDto input)
    {
        var response = new PagedResultDto<GoodSkuPageResponseDto>();
        try
        {
            // The store must exist. Its Id, not the raw input value, is used in the join filter
            // further down.
            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId);
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(store));
            }

            // The site and channel must exist or the call fails. The query filters compare against
            // input.SiteCode and input.ChannelCode directly.
            var site = await _sitesRepository.FindAsync(x => x.Code == input.SiteCode);
            if (site == null)
            {
                throw new DataNotExistsErrorException(nameof(site));
            }

            var channel = await _channelRepository.FindAsync(x => x.Code == input.ChannelCode);
            if (channel == null)
            {
                throw new DataNotExistsErrorException(nameof(channel));
            }

            // Holds the page size and skip count from the request. It is applied through PageBy
            // only after all filters are in place and the total has been counted.
            var pagedRequestDto = new PagedAndSortedResultRequestDto
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount()
            };

            // Candidate goods ids come from category links in the requested channel. With a
            // category id, only goods linked to that category qualify. With Guid.Empty, any goods
            // linked to any category in the channel qualifies, so goods with no category link in
            // the channel never appear. A goods in two categories is listed twice here, which
            // Contains tolerates.
            var goodsId = new List<Guid>();
            if (input.CategoryId != Guid.Empty)
            {
                var goodsCategories = await _goodsCategoriesRepository.GetListAsync(x => x.CategoryId == input.CategoryId && x.ChannelCode == input.ChannelCode);
                goodsId.AddRange(goodsCategories.Select(x => x.GoodsId));
            }
            else
            {
                var dto = await _goodsCategoriesRepository.GetListAsync(x => x.ChannelCode == input.ChannelCode);
                goodsId.AddRange(dto.Select(x => x.GoodsId));
            }
            // The join filter below compares store-goods rows against this Guid.
            var storeId = store.Id;

            // These are deferred queryables. Nothing runs against the database until Count and
            // ToList are called further down.
            var storeGoodsRepository = await _storeGoodsRepository.GetQueryableAsync()
                .ConfigureAwait(false);
            var goodsReporstiory = await _goodsRepository.GetQueryableAsync()
                .ConfigureAwait(false);
            var goodsSkuRepository = await _goodsSkuRepository.GetQueryableAsync()
                .ConfigureAwait(false);
            // One row is produced per store-goods/goods/SKU match, so a goods with three active
            // SKUs in the store yields three rows. Goods and SKU must both have Status 1. Keyword,
            // Type and IsRecommend filters are added by WhereIf only when the request supplies
            // them. The keyword may match the goods name, SKU title or SKU specifications.
            var result = storeGoodsRepository.Join(goodsReporstiory, storeGoods => storeGoods.GoodsId, Goods => Goods.Id, (storeGoods, Goods) => new { storeGoods, Goods })
                .Join(goodsSkuRepository, h => h.Goods.Id, GoodsSku => GoodsSku.GoodsId, (h, GoodsSku) => new
                {
                    h.storeGoods,
                    h.Goods,
                    GoodsSku
                })
                .Where(x => x.storeGoods.StoreId == storeId && goodsId.Contains(x.Goods.Id)
                    && x.Goods.SiteCode == input.SiteCode
                    && x.Goods.ChannelCode == input.ChannelCode
                    && (int)x.Goods.Status == 1
                    && (int)x.GoodsSku.Status == 1)
                .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Goods.Name.Contains(input.Keyword)
                || x.GoodsSku.Title.Contains(input.Keyword)
                || x.GoodsSku.Specifications.Contains(input.Keyword)
                )
                .WhereIf(input.Type.HasValue, x => x.Goods.Type == input.Type)
                .WhereIf(input.IsRecommend.HasValue, x => x.Goods.IsRecommend == input.IsRecommend);
            // Chooses one sort key for the page. Any SortType not listed here leaves the query
            // without an OrderBy before paging.
            switch (input.SortType)
            {
                case GoodsSortType.SortAsc:
                    result = result.OrderBy(x => x.GoodsSku.Sort);
                    break;
                case GoodsSortType.SalesDesc:
                    result = result.OrderByDescending(x => x.GoodsSku.SalesVolume);
                    break;
                case GoodsSortType.PriceAsc:
                    result = result.OrderBy(x => x.GoodsSku.Price);
                    break;
                case GoodsSortType.PriceDesc:
                    result = result.OrderByDescending(x => x.GoodsSku.Price);
                    break;
                default:
                    break;
            }
            //如果有优惠券Id,取得产品列表
            if (input.CouponsId != Guid.Empty)
            {
                // Coupon narrowing only happens when the coupon id exists. An unknown id leaves
                // the rows as they are.
                var coupons = await _couponsRepository.FirstOrDefaultAsync(x => x.Id == input.CouponsId);
                if (coupons!=null)
                {
                    // AllShopGoods keeps every row. SpecifiedGoods keeps only the coupon's linked
                    // SKUs, but only if it has links. ExcludeGoods drops the linked SKUs. A
                    // SpecifiedGoods coupon with no links therefore narrows nothing.
                    switch (coupons.ShopGoodsCouponsType)
                    {
                        case ShopGoodsCouponsType.AllShopGoods:
                            break;
                        case ShopGoodsCouponsType.SpecifiedGoods:
                            var couponsDto = await _couponsGoodsRepository.GetListAsync(x => x.CouponsId == input.CouponsId);
                            if (couponsDto.Count > 0)
                            {
                                var couponSkuId = couponsDto.Select(x => x.SkuId).ToList();
                                if (couponSkuId.Count > 0)
                                {
                                    result = result.Where(x => couponSkuId.Contains(x.GoodsSku.Id)
                                    );
                                }
                            }
                            break;
                        case ShopGoodsCouponsType.ExcludeGoods:
                            var couponsDtoExclude = await _couponsGoodsRepository.GetListAsync(x => x.CouponsId == input.CouponsId);
                            if (couponsDtoExclude.Count > 0)
                            {
                                var couponSkuId = couponsDtoExclude.Select(x => x.SkuId).ToList();
                                result = result.Where(x => !couponSkuId.Contains(x.GoodsSku.Id)
                                );
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // Set only when a MarketingId is given and an Ongoing activity with that id exists.
            // Its start and end times are not checked here. It decides both the narrowing below
            // and which branch fills MarketingInfo for each row.
            Marketing? marketingModel = null;
            if (input.MarketingId != Guid.Empty)
            {
                //营销活动存在判断，不存在为0
                var marketingModelBySKU = await (await _marketingRepository.GetQueryableAsync().ConfigureAwait(false)).FirstOrDefaultAsync(x => x.Status == MarketingStatus.Ongoing
                 && x.Id == input.MarketingId);
                marketingModel = marketingModelBySKU;
                // A store-wide activity keeps all rows. Otherwise rows narrow to the activity's
                // Specified SKU links, and an activity with no such links narrows nothing.
                if (marketingModel != null && marketingModel.GoodsJoinType != ShopMarketingGoodsJoinType.Store)
                {
                    //多规格指定产品营销活动特殊处理
                    var marketingActivityModels = await _marketingActivityGoodsRepository.GetListAsync(x => x.MarketingId == marketingModel.Id && x.GoodType == ShopMarketingGoodType.Specified);
                    if (marketingActivityModels.Any())
                    {
                        //获取列表skuId
                        var marketingSkuList = marketingActivityModels.Select(x => x.SkuId).ToList();
                        if (marketingSkuList.Count > 0)
                        {
                            result = result.Where(x => marketingSkuList.Contains(x.GoodsSku.Id)
                            );
                        }
                    }
                }

            }

            // When a type is given, the rows narrow to the SKUs listed by running activities of
            // that type: none when no such activity runs, and every store SKU when one of them is
            // store-wide.
            if (input.MarketingType.HasValue)
            {
                // Collects SKU ids from the Specified links of the matching activities.
                var goodsIdList = new List<Guid>();
                // ToList runs the query at once. Activities must be Ongoing, inside their
                // start–end window at the current local time, and of the requested type.
                var marketingIdBySKU = (await _marketingRepository.GetQueryableAsync().ConfigureAwait(false)).Where(x => x.Status == MarketingStatus.Ongoing
                 && DateTime.Now >= x.StartTime
                 && DateTime.Now <= x.EndTime
                 && x.Type == input.MarketingType).ToList();
                if (marketingIdBySKU.Any())
                {
                    // When even one matching activity is store-wide, the SKU list is not built at
                    // all.
                    var marketingSpecifiedCount = marketingIdBySKU.Where(x => x.GoodsJoinType == ShopMarketingGoodsJoinType.Store).Count();
                    if (marketingSpecifiedCount <= 0)
                    {
                        //多规格指定产品营销活动特殊处理
                        var marketingIds = marketingIdBySKU.Select(x => x.Id).ToList();
                        var marketingActivityModels = await _marketingActivityGoodsRepository.GetListAsync(x => marketingIds.Contains(x.MarketingId)
                        && x.GoodType == ShopMarketingGoodType.Specified);
                        if (marketingActivityModels.Any())
                        {
                            goodsIdList = marketingActivityModels.Select(x => x.SkuId).ToList();
                        }
                    }
                }

                // Links from several specified-goods activities are merged. A SKU listed by any
                // one of them is kept.
                result = result.WhereIf(!marketingIdBySKU.Any(x => x.GoodsJoinType == ShopMarketingGoodsJoinType.Store), x => goodsIdList.Contains(x.GoodsSku.Id)
                );
            }

            // Deferred order-line query, reused per page row to sum units ordered under an
            // activity.
            var orderGoodsRepository = await _orderGoodsRepository.GetQueryableAsync().ConfigureAwait(false);

            int totalCount;
            // Counted after every filter but before paging, so the total covers all pages. For
            // example, 45 matches with a page size of 20 give a total of 45 and at most 20 items.
            totalCount = result.Count();

            var items = new List<GoodSkuPageResponseDto>();
            // PageBy applies the skip and take. ToList runs the joined query and brings only this
            // page into memory.
            var resultList = result.PageBy(pagedRequestDto).ToList();
            if (resultList.Count > 0)
            {
                // marketingInfos serves rows when no specific activity applies.
                // marketingActivityModels serves the chosen-activity branch.
                var marketingInfos = new List<MarketingInfo>();
                var marketingActivityModels = new List<MarketingActivityGoods>();
                //营销活动是指定的，取得指定的列表
                if (marketingModel != null && marketingModel.GoodsJoinType != ShopMarketingGoodsJoinType.Store)
                {
                    //查询营销活动指定商品
                    var marketingActivityModelsBySKU = await _marketingActivityGoodsRepository.GetListAsync(x => x.MarketingId == marketingModel.Id && x.GoodType == ShopMarketingGoodType.Specified);
                    if (marketingActivityModelsBySKU.Count > 0)
                    {
                        marketingActivityModels = marketingActivityModelsBySKU;
                    }
                }
                else
                {
                    // Only SKUs on the current page are looked up, so activity data is fetched for
                    // the rows actually returned.
                    var skuIds = resultList.Select(x => x.GoodsSku.Id).ToList();
                    //获取进行中营销活动
                    var marketingList = await _marketingRepository.GetListAsync(x => x.Status == MarketingStatus.Ongoing
                    && DateTime.Now >= x.StartTime
                    && DateTime.Now <= x.EndTime);
                    if (marketingList.Count > 0)
                    {
                        //指定商品的产品列表
                        var marketingIdList = marketingList.Select(x => x.Id).ToList();
                        var marketingActivityModelsBySKU = await _marketingActivityGoodsRepository.GetListAsync(x => marketingIdList.Contains(x.MarketingId)
                        && x.GoodType == ShopMarketingGoodType.Specified
                        && skuIds.Contains(x.SkuId));
                        if (marketingActivityModelsBySKU.Count > 0)
                        {
                            // One MarketingInfo is built per activity–SKU link. A SKU linked to
                            // two running activities gets two entries, and the per-row lookup
                            // later takes the first.
                            foreach (var item in marketingActivityModelsBySKU)
                            {
                                //获取营销活动信息
                                var marketingModelBySKU = marketingList.Where(x => x.Id == item.MarketingId).FirstOrDefault();
                                var marketingItem = new MarketingInfo()
                                {
                                    MarketingId = marketingModelBySKU.Id,//营销Id
                                    MarketingTag = marketingModelBySKU.Tag,//营销Tag
                                    Title = marketingModelBySKU.Title,//营销活动名称
                                    MarketingEndTime = marketingModelBySKU.EndTime,//营销结束时间
                                    MarketingStartTime = marketingModelBySKU.StartTime,//营销起始时间
                                    MarketingType = marketingModelBySKU.Type,
                                    Config = marketingModelBySKU.Config,
                                    MarketingGoodsId = item.GoodsId,
                                    MarketingGoodsSkuId = item.SkuId,
                                    Discount = item.Discount,
                                    PresentPrice = item.PresentPrice,
                                    DiscountType = item.DiscountType,
                                    Stock = item.Stock,
                                    GoodType = item.GoodType,
                                };
                                marketingInfos.Add(marketingItem);
                            }
                        }
                    }
                }

                //权益卡模型加载
                var equityCardModel = await _equityCardsRepository.GetListAsync();
                foreach (var item in resultList)
                {
                    var shopGoodsSkuPageResponse = new GoodSkuPageResponseDto
                    {
                        Id = item.Goods.Id,
                        Name = item.Goods.Name,
                        Synopsis = item.Goods.Synopsis,
                        Type = item.Goods.Type,
                        MarketPrice = item.Goods.MarketPrice,
                        Price = item.Goods.Price,
                        Thumb = item.Goods.Thumb,
                        SalesVolume = item.Goods.SalesVolume,
                        ShopGoodsSkuInfo = new ShopGoodsSkuDto
                        {
                            SkuId = item.GoodsSku.Id,
                            Thumb = item.GoodsSku.Thumb,
                            Price = item.GoodsSku.Price,
                            Name = item.GoodsSku.Name,
                            Title = item.GoodsSku.Title,
                            Specifications = item.GoodsSku.Specifications,
                            Stock = item.GoodsSku.Stock,
                            SalesVolume = item.GoodsSku.SalesVolume,
                            MarketPrice = item.GoodsSku.MarketPrice
                        }
                    };
                    //权益卡处理
                    if (!string.IsNullOrEmpty(item.GoodsSku.EquityCardPrice))
                    {
                        // EquityCardPrice is stored as a JSON array of EquityCardPriceDto. Each
                        // entry whose Id matches a loaded card gets that card's name, synopsis and
                        // price as ActivationPrice. Entries without a match are returned as
                        // stored.
                        var listEquityCardPriceDto = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EquityCardPriceDto>>(item.GoodsSku.EquityCardPrice);
                        if (listEquityCardPriceDto.Count > 0)
                        {
                            foreach (var equityCard in listEquityCardPriceDto)
                            {
                                var equityCardModelItem = equityCardModel.FirstOrDefault(x => x.Id == equityCard.Id);
                                if (equityCardModelItem != null)
                                {
                                    equityCard.Name = equityCardModelItem.Name;
                                    equityCard.Synopsis = equityCardModelItem.Synopsis;
                                    equityCard.ActivationPrice = equityCardModelItem.Price;
                                }
                            }
                        }
                        shopGoodsSkuPageResponse.ShopGoodsSkuInfo.EquityCardPrice = listEquityCardPriceDto;
                    }
                    //是否营销详情处理
                    if (input?.MarketingId != Guid.Empty && marketingModel != null)
                    {
                        //营销信息存在，当前为营销产品
                        shopGoodsSkuPageResponse.MarketingInfo = new MarketingInfo()
                        {
                            MarketingId = marketingModel.Id,
                            MarketingTag = marketingModel.Tag,//营销Tag
                            Title = marketingModel.Title,
                            MarketingEndTime = marketingModel.EndTime,
                            MarketingStartTime = marketingModel.StartTime,
                            MarketingType = marketingModel.Type,
                            Config = marketingModel.Config,
                        };
                        //计算库存进度
                        if (marketingActivityModels.Count > 0)
                        {
                            var marketingActivityItem = marketingActivityModels.FirstOrDefault(x => x.GoodsId == item.Goods.Id && x.SkuId == item.GoodsSku.Id);
                            if (marketingActivityItem != null)
                            {
                                //统计活动产品订单数量
                                var orderCount = orderGoodsRepository.Where(x => x.SKUId == item.GoodsSku.Id && x.MarketingId == marketingModel.Id && (int)x.OrderStatus != 1 && (int)x.OrderStatus != 2).Sum(x => x.Count);

                                // Progress is sold / (sold + remaining), rounded to two places.
                                // Max(…, 1) keeps the divisor non-zero. For example, 30 sold with
                                // 70 remaining gives 30/100 = 0.30, and 0 sold with 0 remaining
                                // gives 0/1 = 0. The activity's own Stock counts as remaining for
                                // Flash, or for Limited with GoodType All. Otherwise the SKU's
                                // stock is used.
                                if (marketingModel.Type == ShopMarketingType.Flash || (marketingModel.Type == ShopMarketingType.Limited && marketingActivityItem.GoodType == ShopMarketingGoodType.All))//限量折扣活动与秒杀可以设置库存，已耦合处理
                                    shopGoodsSkuPageResponse.MarketingInfo.Progress = Math.Round((decimal)orderCount / Math.Max(orderCount + marketingActivityItem.Stock, 1), 2);
                                else//都不符合的情况下取单规格原始库存
                                    shopGoodsSkuPageResponse.MarketingInfo.Progress = Math.Round((decimal)orderCount / Math.Max(orderCount + item.GoodsSku.Stock, 1), 2);

                                // These values come from the activity's link for this SKU. Rows
                                // without a link keep only the header fields.
                                shopGoodsSkuPageResponse.MarketingInfo.MarketingGoodsId = marketingActivityItem.GoodsId;
                                shopGoodsSkuPageResponse.MarketingInfo.MarketingGoodsSkuId = marketingActivityItem.SkuId;
                                shopGoodsSkuPageResponse.MarketingInfo.Discount = marketingActivityItem.Discount;
                                shopGoodsSkuPageResponse.MarketingInfo.PresentPrice = marketingActivityItem.PresentPrice;
                                shopGoodsSkuPageResponse.MarketingInfo.DiscountType = marketingActivityItem.DiscountType;
                            }
                        }

                    }
                    else
                    {
                        // This branch matches the row by goods id and SKU id among the running
                        // activities found for this page. Rows without a match get no
                        // MarketingInfo.
                        if (marketingInfos.Count > 0)
                        {
                            var marketingInfo = marketingInfos.FirstOrDefault(x => x.MarketingGoodsId == item.Goods.Id && x.MarketingGoodsSkuId == item.GoodsSku.Id);
                            if (marketingInfo != null)
                            {
                                // The shared MarketingInfo object from the list is attached, and
                                // its Progress is written below.
                                shopGoodsSkuPageResponse.MarketingInfo = marketingInfo;

                                //统计活动产品订单数量
                                var orderCount = orderGoodsRepository
                                  .Where(x => x.SKUId == item.GoodsSku.Id
                                  && x.MarketingId == marketingInfo.MarketingId
                                  && (int)x.OrderStatus != 1 && (int)x.OrderStatus != 2).Sum(x => x.Count);

                                // Applies the same stock choice and progress formula as the
                                // chosen-activity branch, using the values copied from the link
                                // into MarketingInfo.
                                if (marketingInfo.MarketingType == ShopMarketingType.Flash || (marketingInfo.MarketingType == ShopMarketingType.Limited && marketingInfo.GoodType == ShopMarketingGoodType.All))//限量折扣活动与秒杀可以设置库存，已耦合处理
                                    shopGoodsSkuPageResponse.MarketingInfo.Progress = Math.Round((decimal)orderCount / Math.Max(orderCount + marketingInfo.Stock, 1), 2);
                                else//都不符合的情况下取单规格原始库存
                                    shopGoodsSkuPageResponse.MarketingInfo.Progress = Math.Round((decimal)orderCount / Math.Max(orderCount + item.GoodsSku.Stock, 1), 2);
                            }
                        }
                    }

                    items.Add(shopGoodsSkuPageResponse);
                }
            }

            // Pairs the total across all pages with the items built for this page. An empty page
            // returns the total and no items.
            response = new PagedResultDto<GoodSkuPageResponseDto>(totalCount, items);
            return response;
        }
        catch (Exception e)
        {
            // The bare throw rethrows the original exception with its stack trace, so callers
            // still see DataNotExistsErrorException and other failures unchanged.
            _logger.LogError(e, "Store分页获取商品Sku列表异常");
            throw;
        }
    }
    /// <summary>
    /// 获取商品详情
    /// </summary>
    /// <param name="id"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task<GoodsDetailDto> GetAsync(Guid id, StoreGoodsDetailRequestDto input)
    {
        var response = new GoodsDetailDto();
        try
        {
            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId);
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(store));
            }
            var storeId = store.Id;
            // The goods must be carried by this store. Otherwise the lookup fails before the shop
            // service is called.
            var storeGoods = await _storeGoodsRepository.FindAsync(x => x.StoreId == storeId && x.GoodsId == id);
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException(nameof(storeGoods));
            }
            // Only MarketingId is forwarded. The store plays no part in the detail the shop
            // service builds.
            var shopGoodsDetailRequestDto = new ShopGoodsDetailRequestDto()
            {
                MarketingId = input.MarketingId
            };
            // The detail is returned exactly as the shop service produces it.
            response = await _shopGoodsPublicAppService.GetAsync(id, shopGoodsDetailRequestDto);
            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Store获取商品详情");
            throw;
        }
    }

    /// <summary>
    /// 通过skuId获取商品信息(返回不包含营销层面的商品信息)
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task<ShopGoodsBySKUResponseDto> GetShopGoodsBySKUAsync(StoreGoodsBySkuRequestDto input)
    {
        var response = new ShopGoodsBySKUResponseDto();
        try
        {
            //1.查询商品是否存在
            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId);
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(store));
            }

            var storeId = store.Id;
            var goodsSkuRepositoryAsync = await _goodsSkuRepository.GetQueryableAsync();
            // Reduces the requested SKUs to their distinct goods ids. SKU ids that don't exist
            // simply add nothing here.
            var goodIdList = goodsSkuRepositoryAsync.Where(x => input.SkuIds.Contains(x.Id)).Select(x => x.GoodsId).Distinct().ToList();
            // Counts this store's store-goods rows for those goods ids.
            var shopGoodsCount = (await _storeGoodsRepository.GetQueryableAsync()).Count(x => x.StoreId == storeId && goodIdList.Contains(x.GoodsId));
            // Every goods behind the requested SKUs must be in the store. For example, SKUs of
            // goods G1 and G2 with only G1 in the store give a count of 1 against 2 goods, so the
            // call fails. An empty SkuIds list gives 0 and fails too.
            if (shopGoodsCount <= 0 || goodIdList.Count != shopGoodsCount)
            {
                throw new DataNotExistsErrorException("storegoods");
            }
            // After the store check, the original SKU id list is forwarded unchanged.
            var shopGoodsBySKURequestDto = new ShopGoodsBySKURequestDto()
            {
                SkuIds = input.SkuIds
            };
            response = await _shopGoodsPublicAppService.GetShopGoodsBySKUAsync(shopGoodsBySKURequestDto);
            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Store SKU获取商品信息");
            throw;
        }
    }
    /// <summary>
    /// Sku编码获取商品信息(返回不包含营销层面的商品信息)
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="DataNotExistsErrorException"></exception>
    public async Task<GoodsDetailDto> GetGoodsInfoBySkuCode(StoreGoodsDetailBySkuCodeRequestDto input)
    {
        var response = new GoodsDetailDto();
        try
        {
            //1.查询商品是否存在
            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId);
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(store));
            }
            var storeId = store.Id;
            // Takes the first SKU whose Code equals the input code. The exception message carries
            // the code.
            var goods = await _goodsSkuRepository.FirstOrDefaultAsync(x => x.Code == input.Code);
            if (goods == null)
            {
                throw new DataNotExistsErrorException(input.Code);
            }
            var goodId= goods.GoodsId;
            // The SKU's goods must have at least one store-goods row for this store.
            var shopGoodsCount =await _storeGoodsRepository.CountAsync(x => x.StoreId == storeId && x.GoodsId== goodId);
            if (shopGoodsCount <= 0)
            {
                throw new DataNotExistsErrorException("storegoods");
            }
            // The shop service is called with the SKU code alone.
            response = await _shopGoodsPublicAppService.GetGoodsInfoBySkuCode(input.Code);
            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Store 商品Sku编码获取商品详情");
            throw;
        }
    }
    /// <summary>
    /// 商家商品sku评价评论
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="DataNotExistsErrorException"></exception>
    public async Task<ShopGoodsSkuReviewsPageResponseDto> GetShopGoodsSkuReviewsPageAsync(StoreGoodsSkuReviewsPageRequestDto input)
    {
        var response = new ShopGoodsSkuReviewsPageResponseDto();
        try
        {          
            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId);
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(store));
            }
            var storeId = store.Id;
            // The SKU is looked up by id so that its goods can be checked against the store.
            var good = await _goodsSkuRepository.FirstOrDefaultAsync(x => x.Id ==input.SkuId);
            if (good == null)
            {
                throw new DataNotExistsErrorException(input.SkuId.ToString());
            }
            var goodsId = good.GoodsId;
            // Reviews are served only for SKUs whose goods this store carries.
            var storeGoods = await _storeGoodsRepository.FindAsync(x => x.StoreId == storeId && x.GoodsId== goodsId);
            if (storeGoods == null)
            {
                throw new DataNotExistsErrorException("storegoods");
            }
            // Site, channel, review type and paging are forwarded as given. They are not checked
            // against the store.
            var shopGoodsSkuReviewsPageRequestDto = new ShopGoodsSkuReviewsPageRequestDto()
            {
                SiteCode=input.SiteCode,
                ChannelCode=input.ChannelCode,
                SkuId=input.SkuId,
                ReviewType=input.ReviewType,
                PageIndex = input.PageIndex,
                PageSize = input.PageSize,
            };            
            response = await _shopGoodsPublicAppService.ShopGoodsSkuReviewsPageAsync(shopGoodsSkuReviewsPageRequestDto);
            return response;
        }
        catch (Exception e)
        {
            // Logged and rethrown in the same way as the other methods.
            _logger.LogError(e, $"Store 商品Sku编码获取商品详情");
            throw;
        }
    }
}
