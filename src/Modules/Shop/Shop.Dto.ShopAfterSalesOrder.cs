namespace QuaviNia.XTime.Shop.Shop.Dto.ShopAfterSalesOrder;

/// <summary>A buyer's after-sale request over one goods line of an order.</summary>
public class CreateShopAfterSalesOrderRequestDto
{
    public Guid OrderId { get; set; }
    public Guid ShopOrderGoodsId { get; set; }
    public decimal RefundAmount { get; set; }
    public string Reason { get; set; }
}

/// <summary>The after-sales order written.</summary>
public class CreateShopAfterSalesOrderResponseDto
{
    public Guid AfterSalesOrderId { get; set; }
    public Guid OrderId { get; set; }
    public Order.RefundStatus Status { get; set; }
}

/// <summary>
/// The payment provider's verified refund result: RefundTradeNo is the refund's OutRequestNo,
/// RefundState "SUCCESS" when the money went back.
/// </summary>
public class AfterSaleOrderPaySplitRefundCallBackRequestDto
{
    public string RefundTradeNo { get; set; }
    public string TradeNo { get; set; }
    public decimal RefundAmount { get; set; }
    public string RefundState { get; set; }
    public string FinishTime { get; set; }
}
