using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Marketing.Dto.Public;

/// <summary>
/// A goods SKU's part in a marketing activity, as shown to buyers: the activity, the row's
/// discount, and the share already sold (Progress, 0..1).
/// </summary>
public class MarketingInfo
{
    public Guid MarketingId { get; set; }
    public string MarketingTag { get; set; }
    public string Title { get; set; }
    public DateTime MarketingStartTime { get; set; }
    public DateTime MarketingEndTime { get; set; }
    public ShopMarketingType MarketingType { get; set; }
    public string Config { get; set; }
    public Guid MarketingGoodsId { get; set; }
    public Guid MarketingGoodsSkuId { get; set; }
    public decimal Discount { get; set; }
    public decimal PresentPrice { get; set; }
    public int DiscountType { get; set; }
    public int Stock { get; set; }
    public ShopMarketingGoodType GoodType { get; set; }
    public decimal Progress { get; set; }
}
