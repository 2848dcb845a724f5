namespace QuaviNia.XTime.Store.Store.Store.Dtos;

/// <summary>
/// A store's request to create goods; the SKUs carry the store's revenue sharing.
/// </summary>
public class StoreGoodsCreateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<StoreGoodsSkuRequestDto> GoodsSkus { get; set; } = new();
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
/// A store's request to change goods; the SKUs carry the store's revenue sharing.
/// </summary>
public class StoreGoodsUpdateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<StoreGoodsSkuRequestDto> GoodsSkus { get; set; } = new();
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
/// One SKU of a store goods create or update request.
/// </summary>
public class StoreGoodsSkuRequestDto
{
    /// <summary>Specification text that tells the SKU apart.</summary>
    public string Specifications { get; set; }

    /// <summary>How the SKU's revenue is shared.</summary>
    public int DivideAccountsType { get; set; }

    /// <summary>Share value, read according to <see cref="DivideAccountsType"/>.</summary>
    public decimal DivideAccountsValue { get; set; }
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
/// Goods detail for the store, with the store's revenue sharing per SKU.
/// </summary>
public class StoreGoodsDetailDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<StoreGoodsDetailDtoGoodsSku> GoodsSkus { get; set; } = new();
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
/// One SKU of a store goods detail.
/// </summary>
public class StoreGoodsDetailDtoGoodsSku
{
    /// <summary>SKU id.</summary>
    public Guid SkuId { get; set; }

    /// <summary>How the SKU's revenue is shared.</summary>
    public int DivideAccountsType { get; set; }

    /// <summary>Share value, read according to <see cref="DivideAccountsType"/>.</summary>
    public decimal DivideAccountsValue { get; set; }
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

/// <summary>
/// The Config column of a store goods row (JSON): the store's revenue sharing per SKU.
/// </summary>
public class StoreGoodsConfigDto
{
    /// <summary>Revenue sharing per SKU.</summary>
    public List<StoreGoodsConfigDtoDivideAccounts> DivideAccounts { get; set; } = new();
}

/// <summary>
/// Revenue sharing of one SKU.
/// </summary>
public class StoreGoodsConfigDtoDivideAccounts
{
    /// <summary>SKU id.</summary>
    public Guid SKUId { get; set; }

    /// <summary>How the SKU's revenue is shared.</summary>
    public int DivideAccountsType { get; set; }

    /// <summary>Share value, read according to <see cref="DivideAccountsType"/>.</summary>
    public decimal DivideAccountsValue { get; set; }
}

/// <summary>A page of the store's goods, with filters; the marketing window marks SKUs in an activity then.</summary>
public class GoodsPageRequestDto
{
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid? CategoryId { get; set; }
    public string Keyword { get; set; }
    public int? Type { get; set; }
    public int? Status { get; set; }
    public bool? IsRecommend { get; set; }
    public bool? IsGift { get; set; }
    public DateTime? MarketingStartTime { get; set; }
    public DateTime? MarketingEndTime { get; set; }

    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}

/// <summary>One goods of the store's goods page, with its SKUs.</summary>
public class GoodsPageResponseDto
{
    public Guid GoodsId { get; set; }
    public string Thumb { get; set; }
    public string Name { get; set; }
    public int Type { get; set; }
    public decimal Price { get; set; }
    public int Status { get; set; }
    public bool IsRecommend { get; set; }
    public List<GoodSkuDto> GoodSku { get; set; }
}

/// <summary>A SKU on the store's goods page; IsMarketing when it is in an activity in the asked window.</summary>
public class GoodSkuDto
{
    public Guid SkuId { get; set; }
    public string GoodsName { get; set; }
    public string Specifications { get; set; }
    public decimal Price { get; set; }
    public int Stock { get; set; }
    public string Thumb { get; set; }
    public bool IsMarketing { get; set; }
    public Guid? MarketingId { get; set; }
}

/// <summary>A page of the store's goods SKUs, one row per SKU, with the goods page's filters.</summary>
public class GoodsSkuPageRequestDto
{
    public string SiteCode { get; set; }
    public string ChannelCode { get; set; }
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid? CategoryId { get; set; }
    public string Keyword { get; set; }
    public int? Status { get; set; }
    public DateTime? MarketingStartTime { get; set; }
    public DateTime? MarketingEndTime { get; set; }

    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}

/// <summary>One SKU of the store's goods SKU page.</summary>
public class GoodsSkuPageResponseDto : GoodSkuDto
{
    public Guid GoodsId { get; set; }
}
