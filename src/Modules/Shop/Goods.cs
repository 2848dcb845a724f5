/*
 * Keeps the shop's goods, their SKUs, category links, equity cards and SKU reviews, and serves
 * them through two services. The admin service writes goods: create inserts the goods first, then
 * each SKU and each distinct category row; update rewrites the fields, matches SKUs by
 * specifications and replaces every category row. Each admin write answers with the goods id and
 * the ids and specifications of its SKUs. The admin service also finds which SKUs already sit in a
 * not-ended activity overlapping a time window. The public service reads goods for buyers: SKUs on
 * sale sorted by Sort, with equity-card prices parsed from each SKU's JSON and filled in from the
 * card table, optionally an ongoing activity's rows, and paged reviews.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Newtonsoft.Json;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods.Admin.Dto;
using QuaviNia.XTime.Shop.Goods.Public.Dto;
using QuaviNia.XTime.Shop.Marketing.Dto.Public;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Shop.Goods;

/// <summary>Goods of the shop, sold as one or more SKUs. Status 1 is on sale.</summary>
public class Goods : FullAuditedAggregateRoot<Guid>
{
    /// <summary>
    /// Set only by the constructor in this code; UpdateGoodsAsync leaves site and channel alone,
    /// and every category row copies ChannelCode from here.
    /// </summary>
    public virtual string SiteCode { get; set; }
    public virtual string ChannelCode { get; set; }
    public virtual string Name { get; set; }
    public virtual string Synopsis { get; set; }
    public virtual string Thumb { get; set; }
    /// <summary>Text-and-picture introduction.</summary>
    public virtual string Introduce { get; set; }
    public virtual decimal Price { get; set; }
    public virtual decimal MarketPrice { get; set; }
    public virtual int SalesVolume { get; set; }
    public virtual Guid? SupplierId { get; set; }
    public virtual bool IsRecommend { get; set; }
    public virtual bool IsGift { get; set; }
    /// <summary>
    /// Taken from input at creation, then changed only by UpdateGoodsStatusAsync; UpdateGoodsAsync
    /// does not touch it or IsRecommend.
    /// </summary>
    public virtual int Status { get; set; }
    public virtual int Type { get; set; }

    /// <summary>
    /// Parameterless constructor for EF Core to materialize rows; code builds goods through the
    /// public constructor below.
    /// </summary>
    protected Goods() { }

    public Goods(Guid id, string siteCode, string channelCode, string name) : base(id)
    {
        SiteCode = siteCode;
        ChannelCode = channelCode;
        Name = name;
    }
}

/// <summary>A SKU of goods: one specification with its own price and stock. Status 1 is on sale.</summary>
public class GoodsSku : Entity<Guid>
{
    /// <summary>
    /// Fixed at construction; no write path moves a SKU to other goods.
    /// </summary>
    public virtual Guid GoodsId { get; protected set; }
    /// <summary>
    /// Serves as the SKU's identity within its goods when UpdateGoodsAsync matches input to stored
    /// SKUs, and SetSku never rewrites it.
    /// </summary>
    public virtual string Specifications { get; set; }
    public virtual string Code { get; set; }
    public virtual string Name { get; set; }
    public virtual string Title { get; set; }
    public virtual int Sort { get; set; }
    public virtual decimal Price { get; set; }
    public virtual decimal MarketPrice { get; set; }
    public virtual int Stock { get; set; }
    public virtual int SalesVolume { get; set; }
    public virtual string Thumb { get; set; }
    public virtual int Status { get; set; }
    /// <summary>JSON list of <see cref="EquityCardPriceDto"/> (card id and price).</summary>
    public virtual string EquityCardPrice { get; set; }

    protected GoodsSku() { }

    public GoodsSku(Guid id, Guid goodsId, string specifications) : base(id)
    {
        GoodsId = goodsId;
        Specifications = specifications;
    }
}

/// <summary>Goods listed under a category of a channel.</summary>
public class GoodsCategories : Entity
{
    public virtual Guid GoodsId { get; protected set; }
    public virtual Guid CategoryId { get; protected set; }
    public virtual string ChannelCode { get; protected set; }

    protected GoodsCategories() { }

    public GoodsCategories(Guid goodsId, Guid categoryId, string channelCode)
    {
        GoodsId = goodsId;
        CategoryId = categoryId;
        ChannelCode = channelCode;
    }

    /// <summary>
    /// Must name the same two fields as the key in GoodsCategoriesConfiguration, or ABP's key
    /// lookups and the EF Core key would disagree.
    /// </summary>
    public override object[] GetKeys() => new object[] { GoodsId, CategoryId };
}

/// <summary>Key of <see cref="GoodsCategories"/>: one row per goods and category.</summary>
public class GoodsCategoriesConfiguration : IEntityTypeConfiguration<GoodsCategories>
{
    public void Configure(EntityTypeBuilder<GoodsCategories> builder) => builder.HasKey(x => new { x.GoodsId, x.CategoryId });
}

/// <summary>An equity card: bought at Price, it gives its holders the SKUs' card prices.</summary>
public class EquityCards : AggregateRoot<Guid>
{
    public virtual string Name { get; set; }
    public virtual string Synopsis { get; set; }
    /// <summary>
    /// Shown to buyers as ActivationPrice beside each SKU's card price; the card price itself lives
    /// in the SKU's JSON.
    /// </summary>
    public virtual decimal Price { get; set; }

    protected EquityCards() { }

    public EquityCards(Guid id, string name, string synopsis, decimal price) : base(id)
    {
        Name = name;
        Synopsis = synopsis;
        Price = price;
    }
}

/// <summary>A buyer's review of a SKU. ReviewType: 1 good, 2 medium, 3 bad.</summary>
public class GoodsReviews : CreationAuditedAggregateRoot<Guid>
{
    public virtual string SiteCode { get; protected set; }
    public virtual string ChannelCode { get; protected set; }
    public virtual Guid GoodsId { get; protected set; }
    public virtual Guid SkuId { get; protected set; }
    public virtual Guid UserId { get; protected set; }
    /// <summary>
    /// Filtered on in ShopGoodsSkuReviewsPageAsync when the request gives a type.
    /// </summary>
    public virtual int ReviewType { get; protected set; }
    public virtual int Score { get; protected set; }
    public virtual string Content { get; protected set; }

    protected GoodsReviews() { }

    public GoodsReviews(Guid id, string siteCode, string channelCode, Guid goodsId, Guid skuId, Guid userId, int reviewType, int score, string content) : base(id)
    {
        SiteCode = siteCode;
        ChannelCode = channelCode;
        GoodsId = goodsId;
        SkuId = skuId;
        UserId = userId;
        ReviewType = reviewType;
        Score = score;
        Content = content;
    }
}

/// <summary>The goods.</summary>
public interface IGoodsRepository : IRepository<Goods, Guid> { }

/// <summary>The goods SKUs.</summary>
public interface IGoodsSkuRepository : IRepository<GoodsSku, Guid> { }

/// <summary>The goods' category rows.</summary>
public interface IGoodsCategoriesRepository : IRepository<GoodsCategories> { }

/// <summary>The equity cards.</summary>
public interface IEquityCardsRepository : IRepository<EquityCards, Guid> { }

/// <summary>The SKU reviews.</summary>
public interface IGoodsReviewsRepository : IRepository<GoodsReviews, Guid> { }

/// <summary>Shop-side goods management (called by the store goods services).</summary>
public interface IShopGoodsAdminAppService : IApplicationService
{
    Task<GoodsCreateUpdateResponseDto> UpdateGoodsStatusAsync(Guid id, GoodsStatusRequestDto input);
    Task<string> GetGoodsIntroduceAsync(Guid id);
    Task<Admin.Dto.GoodsDetailDto> GetGoodsAsync(Guid id);
    Task<GoodsCreateUpdateResponseDto> DeleteGoodsAsync(Guid id);
    Task<GoodsCreateUpdateResponseDto> UpdateGoodsAsync(Guid id, GoodsUpdateRequestDto input);
    Task<GoodsCreateUpdateResponseDto> CreateGoodsAsync(GoodsCreateRequestDto input);
    Task<GoodsCreateUpdateResponseDto> StockAdjustmentAsync(Guid id, GoodsStockAdjustmentRequestDto input);
    Task<GoodsCreateUpdateResponseDto> UpdateIsRecommendGoodsAsync(Guid id, GoodsIsRecommendRequestDto input);

    /// <summary>The given SKUs that take part in an activity (not ended) overlapping the window, each with one such activity.</summary>
    Task<List<(Guid goodsSkuId, Guid marketingId)>> CheckMarketingGoodSku(DateTime startTime, DateTime endTime, List<Guid> goodsSkuIds);
}

/// <summary>Shop-side goods reading for buyers (called by the store goods services).</summary>
public interface IShopGoodsPublicAppService : IApplicationService
{
    Task<Public.Dto.GoodsDetailDto> GetAsync(Guid id, ShopGoodsDetailRequestDto input);
    Task<ShopGoodsBySKUResponseDto> GetShopGoodsBySKUAsync(ShopGoodsBySKURequestDto input);
    Task<Public.Dto.GoodsDetailDto> GetGoodsInfoBySkuCode(string code);
    Task<ShopGoodsSkuReviewsPageResponseDto> ShopGoodsSkuReviewsPageAsync(ShopGoodsSkuReviewsPageRequestDto input);
}

/// <summary>
/// Writes goods with their SKUs and category rows. SKUs are told apart by their specifications:
/// an update keeps the SKU of the same specifications, adds new ones and removes the others.
/// </summary>
public class ShopGoodsAdminAppService(IGoodsRepository goodsRepository, IGoodsSkuRepository goodsSkuRepository,
    IGoodsCategoriesRepository goodsCategoriesRepository, Marketing.IMarketingRepository marketingRepository,
    Marketing.IMarketingActivityGoodsRepository marketingActivityGoodsRepository) : ApplicationService, IShopGoodsAdminAppService
{
    /// <summary>
    /// A missing goods id throws before any write; only the goods row changes, so the response
    /// still lists every SKU whatever its own Status.
    /// </summary>
    public virtual async Task<GoodsCreateUpdateResponseDto> UpdateGoodsStatusAsync(Guid id, GoodsStatusRequestDto input)
    {
        var goods = await GetEntityAsync(id).ConfigureAwait(false);
        goods.Status = input.Status;
        await goodsRepository.UpdateAsync(goods).ConfigureAwait(false);
        return await ResponseAsync(id).ConfigureAwait(false);
    }

    public virtual async Task<string> GetGoodsIntroduceAsync(Guid id) => (await GetEntityAsync(id).ConfigureAwait(false)).Introduce;

    public virtual async Task<Admin.Dto.GoodsDetailDto> GetGoodsAsync(Guid id)
    {
        var goods = await GetEntityAsync(id).ConfigureAwait(false);
        // Sorted in memory after loading, and unlike the public detail this includes SKUs of any
        // Status.
        var skus = (await goodsSkuRepository.GetListAsync(x => x.GoodsId == id).ConfigureAwait(false)).OrderBy(x => x.Sort).ToList();
        var categories = await goodsCategoriesRepository.GetListAsync(x => x.GoodsId == id).ConfigureAwait(false);
        return new Admin.Dto.GoodsDetailDto
        {
            GoodsId = goods.Id, SiteCode = goods.SiteCode, ChannelCode = goods.ChannelCode, Name = goods.Name, Synopsis = goods.Synopsis,
            Thumb = goods.Thumb, Price = goods.Price, MarketPrice = goods.MarketPrice, Type = goods.Type, Status = goods.Status,
            IsRecommend = goods.IsRecommend, IsGift = goods.IsGift, SalesVolume = goods.SalesVolume, SupplierId = goods.SupplierId,
            CategoryIds = categories.Select(x => x.CategoryId).ToList(),
            GoodsSkus = skus.Select(x => new GoodsDetailDtoGoodsSku
            {
                SkuId = x.Id, Code = x.Code, Name = x.Name, Title = x.Title, Specifications = x.Specifications, Price = x.Price,
                MarketPrice = x.MarketPrice, Stock = x.Stock, Sort = x.Sort, Thumb = x.Thumb, Status = x.Status, SalesVolume = x.SalesVolume
            }).ToList()
        };
    }

    public virtual async Task<GoodsCreateUpdateResponseDto> DeleteGoodsAsync(Guid id)
    {
        var goods = await GetEntityAsync(id).ConfigureAwait(false);
        // Built before the delete so the response can still list the goods' SKUs; only the goods
        // row is handed to DeleteAsync.
        var response = await ResponseAsync(id).ConfigureAwait(false);
        await goodsRepository.DeleteAsync(goods).ConfigureAwait(false);
        return response;
    }

    public virtual async Task<GoodsCreateUpdateResponseDto> CreateGoodsAsync(GoodsCreateRequestDto input)
    {
        // Status and IsRecommend are set here only; the shared SetFields covers just the fields
        // update also rewrites.
        var goods = new Goods(GuidGenerator.Create(), input.SiteCode, input.ChannelCode, input.Name)
        {
            Status = input.Status, IsRecommend = input.IsRecommend
        };
        SetFields(goods, input.Synopsis, input.Thumb, input.Introduce, input.Price, input.MarketPrice, input.Type, input.IsGift, input.SupplierId);
        // The goods row goes in first because each SKU and category row carries its id.
        await goodsRepository.InsertAsync(goods).ConfigureAwait(false);
        var skus = new List<GoodsSku>();
        foreach (var item in input.GoodsSkus)
        {
            var sku = SetSku(new GoodsSku(GuidGenerator.Create(), goods.Id, item.Specifications), item);
            await goodsSkuRepository.InsertAsync(sku).ConfigureAwait(false);
            skus.Add(sku);
        }
        // Distinct keeps the composite key unique: category ids [c1, c1, c2] give two rows, not
        // three.
        foreach (var categoryId in input.CategoryIds.Distinct())
            await goodsCategoriesRepository.InsertAsync(new GoodsCategories(goods.Id, categoryId, goods.ChannelCode)).ConfigureAwait(false);
        // Answers from the SKUs just inserted rather than reading them back.
        return Response(goods.Id, skus);
    }

    public virtual async Task<GoodsCreateUpdateResponseDto> UpdateGoodsAsync(Guid id, GoodsUpdateRequestDto input)
    {
        var goods = await GetEntityAsync(id).ConfigureAwait(false);
        goods.Name = input.Name;
        SetFields(goods, input.Synopsis, input.Thumb, input.Introduce, input.Price, input.MarketPrice, input.Type, input.IsGift, input.SupplierId);
        await goodsRepository.UpdateAsync(goods).ConfigureAwait(false);

        // Loaded once; each stored SKU is matched to at most one input SKU, and whatever stays
        // unmatched is deleted below.
        var existing = await goodsSkuRepository.GetListAsync(x => x.GoodsId == id).ConfigureAwait(false);
        var skus = new List<GoodsSku>();
        foreach (var item in input.GoodsSkus)
        {
            // The !skus.Contains test lets duplicate specifications pair off in order. Example:
            // stored [A1, A2, B], input [A, A, C]: the first A takes A1, the second takes A2, C is
            // inserted, and B is deleted.
            var sku = existing.FirstOrDefault(x => x.Specifications == item.Specifications && !skus.Contains(x));
            if (sku == null)
                await goodsSkuRepository.InsertAsync(sku = SetSku(new GoodsSku(GuidGenerator.Create(), id, item.Specifications), item)).ConfigureAwait(false);
            else
                await goodsSkuRepository.UpdateAsync(SetSku(sku, item)).ConfigureAwait(false);
            skus.Add(sku);
        }
        // Removes stored SKUs whose specifications no longer appear in the input, so the goods end
        // with exactly the input's SKUs.
        await goodsSkuRepository.DeleteManyAsync(existing.Where(x => !skus.Contains(x))).ConfigureAwait(false);

        // Categories are replaced wholesale: every existing row is deleted and the distinct input
        // ids are inserted again.
        await goodsCategoriesRepository.DeleteManyAsync(await goodsCategoriesRepository.GetListAsync(x => x.GoodsId == id).ConfigureAwait(false)).ConfigureAwait(false);
        foreach (var categoryId in input.CategoryIds.Distinct())
            await goodsCategoriesRepository.InsertAsync(new GoodsCategories(id, categoryId, goods.ChannelCode)).ConfigureAwait(false);
        return Response(id, skus);
    }

    public virtual async Task<GoodsCreateUpdateResponseDto> StockAdjustmentAsync(Guid id, GoodsStockAdjustmentRequestDto input)
    {
        await GetEntityAsync(id).ConfigureAwait(false);
        // The SKU must belong to this goods; a SKU id from other goods throws as missing.
        var sku = await goodsSkuRepository.FirstOrDefaultAsync(x => x.Id == input.SkuId && x.GoodsId == id).ConfigureAwait(false)
            ?? throw new DataNotExistsErrorException(nameof(input.SkuId));
        // Quantity is a signed delta and stock may not go below zero. Example: stock 5 with -7
        // gives -2 and throws, -5 gives 0 and is kept, +3 gives 8.
        if (sku.Stock + input.Quantity < 0)
            throw new ParameterValueErrorException(nameof(input.Quantity));
        sku.Stock += input.Quantity;
        await goodsSkuRepository.UpdateAsync(sku).ConfigureAwait(false);
        return await ResponseAsync(id).ConfigureAwait(false);
    }

    public virtual async Task<GoodsCreateUpdateResponseDto> UpdateIsRecommendGoodsAsync(Guid id, GoodsIsRecommendRequestDto input)
    {
        var goods = await GetEntityAsync(id).ConfigureAwait(false);
        goods.IsRecommend = input.IsRecommend;
        await goodsRepository.UpdateAsync(goods).ConfigureAwait(false);
        return await ResponseAsync(id).ConfigureAwait(false);
    }

    public virtual async Task<List<(Guid goodsSkuId, Guid marketingId)>> CheckMarketingGoodSku(DateTime startTime, DateTime endTime, List<Guid> goodsSkuIds)
    {
        var result = new List<(Guid goodsSkuId, Guid marketingId)>();
        // Two ranges overlap when each starts no later than the other ends, with touching ends
        // included. Example: window 10:00–12:00 matches an activity from 11:00–13:00 and one
        // ending exactly at 10:00, but not one starting at 12:01.
        var activities = await marketingRepository.GetListAsync(x => x.Status != MarketingStatus.Ended && x.StartTime <= endTime && x.EndTime >= startTime).ConfigureAwait(false);
        // With no overlapping activity, no SKU can clash, so the SKU lookup is skipped.
        if (activities.Count == 0)
            return result;
        // Ids that match no stored SKU drop out here and never reach the result.
        var skus = await goodsSkuRepository.GetListAsync(x => goodsSkuIds.Contains(x.Id)).ConfigureAwait(false);
        var marketingIds = activities.Select(x => x.Id).ToList();
        var goodsIds = skus.Select(x => x.GoodsId).Distinct().ToList();
        // Only rows of the overlapping activities for the SKUs' goods are loaded, so the matching
        // below runs in memory.
        var rows = await marketingActivityGoodsRepository.GetListAsync(x => marketingIds.Contains(x.MarketingId) && goodsIds.Contains(x.GoodsId)).ConfigureAwait(false);
        // An activity that covers the whole store applies to every SKU, so it serves as the
        // fallback when no row names the SKU.
        var storeWide = activities.FirstOrDefault(x => x.GoodsJoinType == ShopMarketingGoodsJoinType.Store);
        foreach (var sku in skus)
        {
            // A row counts when it names this SKU, or when it covers all SKUs of the SKU's goods;
            // the first matching row wins, across all loaded activities.
            var row = rows.FirstOrDefault(x => x.SkuId == sku.Id || (x.GoodType == ShopMarketingGoodType.All && x.GoodsId == sku.GoodsId));
            // Example: SKU S of goods G with no row naming S or G, plus a store-wide activity M,
            // yields (S, M); with neither, S is left out of the result.
            var marketingId = row?.MarketingId ?? storeWide?.Id;
            if (marketingId != null)
                result.Add((sku.Id, marketingId.Value));
        }
        return result;
    }

    /// <summary>
    /// FindAsync yields null for an unknown id, which becomes DataNotExistsErrorException, so every
    /// caller can rely on a non-null goods.
    /// </summary>
    private async Task<Goods> GetEntityAsync(Guid id)
        => await goodsRepository.FindAsync(id).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("goods");

    /// <summary>
    /// Shared by create and update so both write the same set of descriptive fields.
    /// </summary>
    private static void SetFields(Goods goods, string synopsis, string thumb, string introduce, decimal price, decimal marketPrice, int type, bool isGift, Guid? supplierId)
    {
        goods.Synopsis = synopsis;
        goods.Thumb = thumb;
        goods.Introduce = introduce;
        goods.Price = price;
        goods.MarketPrice = marketPrice;
        goods.Type = type;
        goods.IsGift = isGift;
        goods.SupplierId = supplierId;
    }

    /// <summary>
    /// Leaves SalesVolume and EquityCardPrice untouched, so updated SKUs keep their stored values
    /// and new SKUs start without card prices; it returns the same instance for chaining.
    /// </summary>
    private static GoodsSku SetSku(GoodsSku sku, GoodsSkuRequestDto input)
    {
        sku.Code = input.Code;
        sku.Name = input.Name;
        sku.Title = input.Title;
        sku.Price = input.Price;
        sku.MarketPrice = input.MarketPrice;
        sku.Stock = input.Stock;
        sku.Sort = input.Sort;
        sku.Thumb = input.Thumb;
        sku.Status = input.Status;
        return sku;
    }

    /// <summary>
    /// Reads the stored SKUs back, so the response reflects the goods after the write and includes
    /// SKUs of every Status.
    /// </summary>
    private async Task<GoodsCreateUpdateResponseDto> ResponseAsync(Guid id)
        => Response(id, await goodsSkuRepository.GetListAsync(x => x.GoodsId == id).ConfigureAwait(false));

    /// <summary>
    /// Returns only ids and specifications, enough for the caller to pair its input SKUs with their
    /// stored ids.
    /// </summary>
    private static GoodsCreateUpdateResponseDto Response(Guid id, IEnumerable<GoodsSku> skus) => new()
    {
        GoodsId = id,
        SkuInfoDtos = skus.Select(x => new GoodsSkuInfoDto { SkuId = x.Id, Specifications = x.Specifications }).ToList()
    };
}

/// <summary>
/// Reads goods for buyers: SKUs on sale with their equity-card prices (card details filled in
/// from the cards), the asked activity's rows, SKUs by id or code, and SKU reviews.
/// </summary>
public class ShopGoodsPublicAppService(IGoodsRepository goodsRepository, IGoodsSkuRepository goodsSkuRepository,
    IEquityCardsRepository equityCardsRepository, IGoodsReviewsRepository goodsReviewsRepository,
    Marketing.IMarketingRepository marketingRepository, Marketing.IMarketingActivityGoodsRepository marketingActivityGoodsRepository)
    : ApplicationService, IShopGoodsPublicAppService
{
    /// <summary>
    /// The detail is built first; the activity layer is added only for an asked activity that is
    /// ongoing, so an unknown, pending or ended activity id quietly returns the plain detail.
    /// </summary>
    public virtual async Task<Public.Dto.GoodsDetailDto> GetAsync(Guid id, ShopGoodsDetailRequestDto input)
    {
        var goods = await goodsRepository.FindAsync(id).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("goods");
        var detail = await DetailAsync(goods).ConfigureAwait(false);
        if (input?.MarketingId == null)
            return detail;
        var marketing = await marketingRepository.FirstOrDefaultAsync(x => x.Id == input.MarketingId && x.Status == MarketingStatus.Ongoing).ConfigureAwait(false);
        if (marketing == null)
            return detail;
        // Rows are limited to this activity and this goods.
        var rows = await marketingActivityGoodsRepository.GetListAsync(x => x.MarketingId == marketing.Id && x.GoodsId == id).ConfigureAwait(false);
        // A store-wide activity may have no rows of its own, so rows are built in memory from each
        // on-sale SKU's id, price and stock, with an empty id; they are never saved.
        if (rows.Count == 0 && marketing.GoodsJoinType == ShopMarketingGoodsJoinType.Store)
            rows = detail.GoodsSkus.Select(x => new Marketing.MarketingActivityGoods(Guid.Empty, marketing.Id, id, x.SkuId, ShopMarketingGoodType.Specified, 0, 0, x.Price, x.Stock)).ToList();
        // Progress is not set here and stays 0.
        detail.MarketingInfos = rows.Select(x => new MarketingInfo
        {
            MarketingId = marketing.Id, MarketingTag = marketing.Tag, Title = marketing.Title, MarketingStartTime = marketing.StartTime,
            MarketingEndTime = marketing.EndTime, MarketingType = marketing.Type, Config = marketing.Config, MarketingGoodsId = x.GoodsId,
            MarketingGoodsSkuId = x.SkuId, Discount = x.Discount, PresentPrice = x.PresentPrice, DiscountType = x.DiscountType,
            Stock = x.Stock, GoodType = x.GoodType
        }).ToList();
        return detail;
    }

    public virtual async Task<ShopGoodsBySKUResponseDto> GetShopGoodsBySKUAsync(ShopGoodsBySKURequestDto input)
    {
        // A null id list is read as empty, which yields an empty response.
        var skuIds = input.SkuIds ?? new List<Guid>();
        var skus = await goodsSkuRepository.GetListAsync(x => skuIds.Contains(x.Id)).ConfigureAwait(false);
        var goodsIds = skus.Select(x => x.GoodsId).Distinct().ToList();
        var goodsList = await goodsRepository.GetListAsync(x => goodsIds.Contains(x.Id)).ConfigureAwait(false);
        // All cards are loaded once and shared by every SKU's price list.
        var cards = await equityCardsRepository.GetListAsync().ConfigureAwait(false);
        var response = new ShopGoodsBySKUResponseDto();
        // Items follow the repository's order, not the request's, and SKUs are not filtered by
        // Status; a SKU whose goods row is not found is dropped.
        foreach (var sku in skus)
        {
            var goods = goodsList.FirstOrDefault(x => x.Id == sku.GoodsId);
            if (goods != null)
                response.Items.Add(new ShopGoodsBySKUItemDto
                {
                    GoodsId = goods.Id, Name = goods.Name, Thumb = goods.Thumb, Type = goods.Type, Status = goods.Status,
                    SupplierId = goods.SupplierId, Sku = ToDto(sku, cards)
                });
        }
        return response;
    }

    public virtual async Task<Public.Dto.GoodsDetailDto> GetGoodsInfoBySkuCode(string code)
    {
        // Takes the first SKU with this code whatever its Status, so the detail returned may not
        // list that SKU if it is off sale.
        var sku = await goodsSkuRepository.FirstOrDefaultAsync(x => x.Code == code).ConfigureAwait(false) ?? throw new DataNotExistsErrorException(code);
        var goods = await goodsRepository.FindAsync(sku.GoodsId).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("goods");
        return await DetailAsync(goods).ConfigureAwait(false);
    }

    public virtual async Task<ShopGoodsSkuReviewsPageResponseDto> ShopGoodsSkuReviewsPageAsync(ShopGoodsSkuReviewsPageRequestDto input)
    {
        // Empty site or channel codes and a null review type each skip their filter, so only the
        // SKU id is always applied.
        var query = (await goodsReviewsRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(x => x.SkuId == input.SkuId)
            .WhereIf(!string.IsNullOrEmpty(input.SiteCode), x => x.SiteCode == input.SiteCode)
            .WhereIf(!string.IsNullOrEmpty(input.ChannelCode), x => x.ChannelCode == input.ChannelCode)
            .WhereIf(input.ReviewType.HasValue, x => x.ReviewType == input.ReviewType);
        // Counted before ordering and paging, so TotalCount covers every matching review.
        var total = await AsyncExecuter.LongCountAsync(query).ConfigureAwait(false);
        // Pages are 1-based and an index below 1 counts as 1. Example: PageIndex 3 with PageSize
        // 10 skips 20 and takes 10.
        var page = await AsyncExecuter.ToListAsync(query.OrderByDescending(x => x.CreationTime)
            .PageBy((Math.Max(input.PageIndex, 1) - 1) * input.PageSize, input.PageSize)).ConfigureAwait(false);
        return new ShopGoodsSkuReviewsPageResponseDto
        {
            TotalCount = total,
            Items = page.Select(x => new ShopGoodsSkuReviewDto
            {
                Id = x.Id, UserId = x.UserId, ReviewType = x.ReviewType, Score = x.Score, Content = x.Content, CreationTime = x.CreationTime
            }).ToList()
        };
    }

    private async Task<Public.Dto.GoodsDetailDto> DetailAsync(Goods goods)
    {
        // Only SKUs with Status 1 are shown to buyers, sorted below by Sort.
        var skus = await goodsSkuRepository.GetListAsync(x => x.GoodsId == goods.Id && x.Status == 1).ConfigureAwait(false);
        var cards = await equityCardsRepository.GetListAsync().ConfigureAwait(false);
        return new Public.Dto.GoodsDetailDto
        {
            Id = goods.Id, Name = goods.Name, Synopsis = goods.Synopsis, Thumb = goods.Thumb, Introduce = goods.Introduce, Price = goods.Price,
            MarketPrice = goods.MarketPrice, Type = goods.Type, SalesVolume = goods.SalesVolume,
            GoodsSkus = skus.OrderBy(x => x.Sort).Select(x => ToDto(x, cards)).ToList()
        };
    }

    private static ShopGoodsSkuDto ToDto(GoodsSku sku, List<EquityCards> cards)
    {
        // An empty or null JSON gives a null price list in the DTO rather than an empty one.
        var prices = string.IsNullOrEmpty(sku.EquityCardPrice) ? null : JsonConvert.DeserializeObject<List<EquityCardPriceDto>>(sku.EquityCardPrice);
        foreach (var price in prices ?? new List<EquityCardPriceDto>())
        {
            var card = cards.FirstOrDefault(x => x.Id == price.Id);
            // A price whose card is not found keeps its id and price but leaves Name, Synopsis and
            // ActivationPrice at their defaults. Example: JSON [{Id: K, Price: 9.9}] with card K
            // priced 99 gives Price 9.9 and ActivationPrice 99.
            if (card == null) continue;
            price.Name = card.Name;
            price.Synopsis = card.Synopsis;
            price.ActivationPrice = card.Price;
        }
        return new ShopGoodsSkuDto
        {
            SkuId = sku.Id, Code = sku.Code, Name = sku.Name, Title = sku.Title, Specifications = sku.Specifications, Thumb = sku.Thumb,
            Price = sku.Price, MarketPrice = sku.MarketPrice, Stock = sku.Stock, SalesVolume = sku.SalesVolume, EquityCardPrice = prices
        };
    }
}
