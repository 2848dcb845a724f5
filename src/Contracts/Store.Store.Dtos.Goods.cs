namespace QuaviNia.XTime.Store.Store.Store.Dtos;

/// <summary>
/// A store's request to create goods; the SKUs carry the store's revenue sharing.
/// </summary>
public class StoreGoodsCreateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<StoreGoodsSkuRequestDto> GoodsSkus { get; set; } = new();
}

/// <summary>
/// A store's request to change goods; the SKUs carry the store's revenue sharing.
/// </summary>
public class StoreGoodsUpdateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<StoreGoodsSkuRequestDto> GoodsSkus { get; set; } = new();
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
}

/// <summary>
/// Goods detail for the store, with the store's revenue sharing per SKU.
/// </summary>
public class StoreGoodsDetailDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<StoreGoodsDetailDtoGoodsSku> GoodsSkus { get; set; } = new();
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
