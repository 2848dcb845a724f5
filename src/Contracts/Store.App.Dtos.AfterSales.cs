namespace QuaviNia.XTime.Store.Store.App.Dtos;

/// <summary>A buyer's after-sale request over one goods line of an order bought at a store.</summary>
public class CreateStoreAfterSalesOrderRequestDto
{
    public Guid OrderId { get; set; }
    public Guid ShopOrderGoodsId { get; set; }
    public decimal RefundAmount { get; set; }
    public string Reason { get; set; }
}

