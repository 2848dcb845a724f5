namespace QuaviNia.XTime.Shop.Goods.Admin.Dto;

/// <summary>
/// Request to create goods with their SKUs.
/// </summary>
public class GoodsCreateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<GoodsSkuRequestDto> GoodsSkus { get; set; } = new();

    public string Name { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    /// <summary>The goods' text-and-picture introduction.</summary>
    public string Introduce { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Type { get; set; }
    public bool IsGift { get; set; }
    public Guid? SupplierId { get; set; }
    /// <summary>The categories the goods are listed under.</summary>
    public List<Guid> CategoryIds { get; set; } = new();
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    /// <summary>Listing status: 1 on sale, 0 off.</summary>
    public int Status { get; set; }
    public bool IsRecommend { get; set; }
}

/// <summary>
/// Request to change goods and their SKUs.
/// </summary>
public class GoodsUpdateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<GoodsSkuRequestDto> GoodsSkus { get; set; } = new();

    public string Name { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    /// <summary>The goods' text-and-picture introduction.</summary>
    public string Introduce { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Type { get; set; }
    public bool IsGift { get; set; }
    public Guid? SupplierId { get; set; }
    /// <summary>The categories the goods are listed under.</summary>
    public List<Guid> CategoryIds { get; set; } = new();
}

/// <summary>
/// One SKU of a goods create or update request.
/// </summary>
public class GoodsSkuRequestDto
{
    /// <summary>Specification text that tells the SKU apart.</summary>
    public string Specifications { get; set; }

    public string Code { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Stock { get; set; }
    public int Sort { get; set; }
    public string Thumb { get; set; }
    /// <summary>1 on sale, 0 off.</summary>
    public int Status { get; set; } = 1;
}

/// <summary>
/// Goods detail with their SKUs.
/// </summary>
public class GoodsDetailDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<GoodsDetailDtoGoodsSku> GoodsSkus { get; set; } = new();

    public Guid GoodsId { get; set; }
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    public string Name { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Type { get; set; }
    public int Status { get; set; }
    public bool IsRecommend { get; set; }
    public bool IsGift { get; set; }
    public int SalesVolume { get; set; }
    public Guid? SupplierId { get; set; }
    public List<Guid> CategoryIds { get; set; } = new();
}

/// <summary>
/// One SKU of a goods detail.
/// </summary>
public class GoodsDetailDtoGoodsSku
{
    /// <summary>SKU id.</summary>
    public Guid SkuId { get; set; }

    public string Code { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public string Specifications { get; set; }
    public decimal Price { get; set; }
    public decimal MarketPrice { get; set; }
    public int Stock { get; set; }
    public int Sort { get; set; }
    public string Thumb { get; set; }
    public int Status { get; set; }
    public int SalesVolume { get; set; }
}

/// <summary>New listing status of goods: 1 on sale, 0 off.</summary>
public class GoodsStatusRequestDto
{
    public int Status { get; set; }
}

/// <summary>Stock change of one SKU of the goods: Quantity is added (negative takes away).</summary>
public class GoodsStockAdjustmentRequestDto
{
    public Guid SkuId { get; set; }
    public int Quantity { get; set; }
}

/// <summary>Whether the goods are recommended.</summary>
public class GoodsIsRecommendRequestDto
{
    public bool IsRecommend { get; set; }
}

/// <summary>The goods written and their SKUs, each with its specifications.</summary>
public class GoodsCreateUpdateResponseDto
{
    public Guid GoodsId { get; set; }
    public List<GoodsSkuInfoDto> SkuInfoDtos { get; set; } = new();
}

/// <summary>A SKU id with the specifications that tell it apart.</summary>
public class GoodsSkuInfoDto
{
    public Guid SkuId { get; set; }
    public string Specifications { get; set; }
}
