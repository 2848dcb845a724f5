/*
 * Holds the stored model for marketing activities and their repositories. A Marketing aggregate
 * keeps the activity's title, type, status, goods join mode, time window and raw JSON settings.
 * MarketingActivityGoods keeps, for each SKU row, its discount, present price and activity stock.
 * The goods rows point at their activity only through MarketingId, and nothing in these types
 * loads or checks that link.
 */
using QuaviNia.XTime.Shop.Enum;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Shop.Marketing;

/// <summary>A marketing activity (flash sale, limited discount) over a time window.</summary>
public class Marketing : AggregateRoot<Guid>
{
    public virtual string Title { get; set; }
    public virtual string Tag { get; set; }
    public virtual ShopMarketingType Type { get; set; }
    public virtual MarketingStatus Status { get; set; }
    public virtual ShopMarketingGoodsJoinType GoodsJoinType { get; set; }
    public virtual DateTime StartTime { get; set; }
    public virtual DateTime EndTime { get; set; }
    /// <summary>JSON settings of the activity, handed on as they are.</summary>
    public virtual string Config { get; set; }

    /// <summary>
    /// The parameterless constructor is protected so the persistence layer can build rows, while
    /// other code has to use the full constructor.
    /// </summary>
    protected Marketing() { }

    /// <summary>
    /// Stores every argument as given, without checks, so any title, status or StartTime/EndTime
    /// pair the caller passes is kept unchanged.
    /// </summary>
    public Marketing(Guid id, string title, string tag, ShopMarketingType type, MarketingStatus status, ShopMarketingGoodsJoinType goodsJoinType,
        DateTime startTime, DateTime endTime, string config) : base(id)
    {
        Title = title;
        Tag = tag;
        Type = type;
        Status = status;
        GoodsJoinType = goodsJoinType;
        StartTime = startTime;
        EndTime = endTime;
        Config = config;
    }
}

/// <summary>A goods SKU taking part in an activity, with its discount and activity stock.</summary>
public class MarketingActivityGoods : Entity<Guid>
{
    /// <summary>
    /// The activity, goods and SKU ids have protected setters. Once created, a row stays tied to
    /// the same activity and SKU, and only its type, discount, price and stock can change.
    /// </summary>
    public virtual Guid MarketingId { get; protected set; }
    public virtual Guid GoodsId { get; protected set; }
    public virtual Guid SkuId { get; protected set; }
    public virtual ShopMarketingGoodType GoodType { get; set; }
    public virtual int DiscountType { get; set; }
    public virtual decimal Discount { get; set; }
    public virtual decimal PresentPrice { get; set; }
    public virtual int Stock { get; set; }

    protected MarketingActivityGoods() { }

    public MarketingActivityGoods(Guid id, Guid marketingId, Guid goodsId, Guid skuId, ShopMarketingGoodType goodType,
        int discountType, decimal discount, decimal presentPrice, int stock) : base(id)
    {
        MarketingId = marketingId;
        GoodsId = goodsId;
        SkuId = skuId;
        GoodType = goodType;
        DiscountType = discountType;
        Discount = discount;
        PresentPrice = presentPrice;
        Stock = stock;
    }
}

/// <summary>The marketing activities.</summary>
public interface IMarketingRepository : IRepository<Marketing, Guid> { }

/// <summary>The activities' goods rows.</summary>
public interface IMarketingActivityGoodsRepository : IRepository<MarketingActivityGoods, Guid> { }
