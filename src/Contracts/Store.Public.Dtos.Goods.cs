using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods.Public.Dto;
using QuaviNia.XTime.Shop.Marketing.Dto.Public;

namespace QuaviNia.XTime.Store.Store.Public.Dtos;

/// <summary>A page of a store's goods SKUs on sale, with category, keyword, coupon and marketing filters.</summary>
public class StoreGoodSkuPageRequestDto
{
    public Guid StoreId { get; set; }
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid CategoryId { get; set; }
    public string Keyword { get; set; }
    public int? Type { get; set; }
    public bool? IsRecommend { get; set; }
    public GoodsSortType SortType { get; set; }
    public Guid CouponsId { get; set; }
    public Guid MarketingId { get; set; }
    public ShopMarketingType? MarketingType { get; set; }

    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}

/// <summary>One SKU row of a store's goods page, with its goods and its activity part.</summary>
public class GoodSkuPageResponseDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Synopsis { get; set; }
    public int Type { get; set; }
    public decimal MarketPrice { get; set; }
    public decimal Price { get; set; }
    public string Thumb { get; set; }
    public int SalesVolume { get; set; }
    public ShopGoodsSkuDto ShopGoodsSkuInfo { get; set; }
    public MarketingInfo MarketingInfo { get; set; }
}

/// <summary>Detail of a store's goods, optionally in the frame of one activity.</summary>
public class StoreGoodsDetailRequestDto
{
    public Guid StoreId { get; set; }
    public Guid? MarketingId { get; set; }
}

/// <summary>A store's SKUs to read.</summary>
public class StoreGoodsBySkuRequestDto
{
    public Guid StoreId { get; set; }
    public List<Guid> SkuIds { get; set; } = new();
}

/// <summary>A store's goods found by a SKU code.</summary>
public class StoreGoodsDetailBySkuCodeRequestDto
{
    public Guid StoreId { get; set; }
    public string Code { get; set; }
}

/// <summary>A page of reviews of a store's SKU.</summary>
public class StoreGoodsSkuReviewsPageRequestDto
{
    public Guid StoreId { get; set; }
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    public Guid SkuId { get; set; }
    public int? ReviewType { get; set; }
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
}
