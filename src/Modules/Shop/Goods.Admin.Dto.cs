namespace QuaviNia.XTime.Shop.Goods.Admin.Dto;

/// <summary>
/// Request to create goods with their SKUs.
/// </summary>
public class GoodsCreateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<GoodsSkuRequestDto> GoodsSkus { get; set; } = new();
}

/// <summary>
/// Request to change goods and their SKUs.
/// </summary>
public class GoodsUpdateRequestDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<GoodsSkuRequestDto> GoodsSkus { get; set; } = new();
}

/// <summary>
/// One SKU of a goods create or update request.
/// </summary>
public class GoodsSkuRequestDto
{
    /// <summary>Specification text that tells the SKU apart.</summary>
    public string Specifications { get; set; }
}

/// <summary>
/// Goods detail with their SKUs.
/// </summary>
public class GoodsDetailDto
{
    /// <summary>The SKUs of the goods.</summary>
    public List<GoodsDetailDtoGoodsSku> GoodsSkus { get; set; } = new();
}

/// <summary>
/// One SKU of a goods detail.
/// </summary>
public class GoodsDetailDtoGoodsSku
{
    /// <summary>SKU id.</summary>
    public Guid SkuId { get; set; }
}
