using QuaviNia.XTime.Shop.Marketing.Dto.Public;

namespace QuaviNia.XTime.Shop.Goods.Public.Dto;

/// <summary>Goods detail asked in the frame of one marketing activity (optional).</summary>
public class ShopGoodsDetailRequestDto
{
    public Guid? MarketingId { get; set; }
}

/// <summary>Goods detail for buyers: the goods, their SKUs on sale, and the asked activity's rows.</summary>
public class GoodsDetailDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    public string Introduce { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Type { get; set; }
    public int SalesVolume { get; set; }
    public List<ShopGoodsSkuDto> GoodsSkus { get; set; } = new();
    /// <summary>The activity's part per SKU, when an ongoing activity was asked.</summary>
    public List<MarketingInfo> MarketingInfos { get; set; } = new();
}

/// <summary>A SKU as buyers see it, with its equity-card prices.</summary>
public class ShopGoodsSkuDto
{
    public Guid SkuId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public string Specifications { get; set; }
    public string Thumb { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Stock { get; set; }
    public int SalesVolume { get; set; }
    public List<EquityCardPriceDto> EquityCardPrice { get; set; }
}

/// <summary>A SKU's price for holders of one equity card (the SKU keeps these as JSON), with the card's details.</summary>
public class EquityCardPriceDto
{
    public Guid Id { get; set; }
    public decimal Price { get; set; }
    public string Name { get; set; }
    public string Synopsis { get; set; }
    public decimal ActivationPrice { get; set; }
}

/// <summary>SKUs to read.</summary>
public class ShopGoodsBySKURequestDto
{
    public List<Guid> SkuIds { get; set; } = new();
}

/// <summary>The asked SKUs with their goods (no marketing layer).</summary>
public class ShopGoodsBySKUResponseDto
{
    public List<ShopGoodsBySKUItemDto> Items { get; set; } = new();
}

/// <summary>One SKU with its goods.</summary>
public class ShopGoodsBySKUItemDto
{
    public Guid GoodsId { get; set; }
    public string Name { get; set; }
    public string Thumb { get; set; }
    public int Type { get; set; }
    public int Status { get; set; }
    public Guid? SupplierId { get; set; }
    public ShopGoodsSkuDto Sku { get; set; }
}

/// <summary>A page of a SKU's reviews, of one review type or all.</summary>
public class ShopGoodsSkuReviewsPageRequestDto
{
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    public Guid SkuId { get; set; }
    /// <summary>1 good, 2 medium, 3 bad; null: all.</summary>
    public int? ReviewType { get; set; }
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
}

/// <summary>A page of reviews, newest first, with the total count.</summary>
public class ShopGoodsSkuReviewsPageResponseDto
{
    public long TotalCount { get; set; }
    public List<ShopGoodsSkuReviewDto> Items { get; set; } = new();
}

/// <summary>One review.</summary>
public class ShopGoodsSkuReviewDto
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public int ReviewType { get; set; }
    public int Score { get; set; }
    public string Content { get; set; }
    public DateTime CreationTime { get; set; }
}
