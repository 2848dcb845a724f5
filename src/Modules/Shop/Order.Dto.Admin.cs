using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order.Dto.Admin;

/// <summary>
/// A page of orders. Type -1 is every order type; OrderStatus holds status names; Skip/Take page
/// the rows (none: all).
/// </summary>
public class OrdersPageRequestDto
{
    public List<string> OrderStatus { get; set; } = new();
    public Guid? SupplierId { get; set; }
    /// <summary>A TraineeType value: only the caller's referee or cashier orders.</summary>
    public int? TraineeType { get; set; }
    /// <summary>A StoreOrderType name.</summary>
    public string StoreOrderType { get; set; }
    public int Type { get; set; } = -1;
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public string MobileNumberOrNickName { get; set; }
    public int? Skip { get; set; }
    public int? Take { get; set; }
    public OrderTypes? OrderType { get; set; }
    /// <summary>10 refunded, 20 paid or in after-sale, 30 refused, 40 cancelled.</summary>
    public int? AfterSaleType { get; set; }
    public bool? IsOrderAfterSales { get; set; }
    /// <summary>An OrderSource value as text.</summary>
    public string OrderSource { get; set; }
    public Guid CashierUserId { get; set; }
    public Guid RefereeInviterUserId { get; set; }
}

/// <summary>One order of an orders page, with its buyer, address, referral users and goods lines.</summary>
public class OrdersPageResponseDto
{
    public Guid OrderId { get; set; }
    public string OrderCode { get; set; }
    public Guid? UserId { get; set; }
    public string UserName { get; set; }
    public string UserSurname { get; set; }
    public string NickName { get; set; }
    public string MobileNumber { get; set; }
    public string Avatar { get; set; }
    public string OrderStatus { get; set; }
    public string RefundStatus { get; set; }
    public int OrderType { get; set; }
    public bool IsDeleted { get; set; }
    public decimal OrderAmount { get; set; }
    public decimal FreightAmount { get; set; }
    public decimal ExpectedAmount { get; set; }
    public decimal ExpectedIntegral { get; set; }
    public decimal ActuallyAmount { get; set; }
    public DateTime CreationTime { get; set; }
    public DateTime? UpdateTime { get; set; }
    public DateTime? PaymentTime { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public DateTime? CancelTime { get; set; }
    public DateTime? RefundTime { get; set; }
    public string ExpressNo { get; set; }
    public string ExpressState { get; set; }
    public string ExpressCompany { get; set; }
    public decimal? RefundPrice { get; set; }
    public string RefundReason { get; set; }
    public string RefundRemarks { get; set; }
    public string Remark { get; set; }
    public bool HasLogistics { get; set; }
    public string SupplierName { get; set; }
    public OrderAddressDto Address { get; set; } = new();
    public OrderUserDto BeforeSaleUser { get; set; } = new();
    public OrderUserDto OrderUser { get; set; } = new();
    public OrderUserDto RebateUser { get; set; } = new();
    public List<ShopOrderGoodsDto> ShopOrderGoodsDtos { get; set; } = new();
}

/// <summary>The consignee of an order.</summary>
public class OrderAddressDto
{
    public string ConsigneeName { get; set; }
    public string ConsigneeMobilePhone { get; set; }
    public string ProvinceCityCounty { get; set; }
    public string ConsigneeRegionName { get; set; }
    public string DetailAddress { get; set; }
}

/// <summary>A user named by an order's referral relationship.</summary>
public class OrderUserDto
{
    public string UserName { get; set; }
    public string NickName { get; set; }
    public string MobileNumber { get; set; }
    public string Avatar { get; set; }
    public string RefereeInviterUserNumber { get; set; }
}

/// <summary>A goods line of an order, with its activity and its after-sale request.</summary>
public class ShopOrderGoodsDto
{
    public Guid Id { get; set; }
    public Guid OrderId { get; set; }
    public Guid GoodsId { get; set; }
    public Guid SKUId { get; set; }
    public Guid? MarketingId { get; set; }
    public string GoodsName { get; set; }
    public string Specifications { get; set; }
    public decimal Price { get; set; }
    public int Count { get; set; }
    public OrderStatus OrderStatus { get; set; }
    public MarketingInfoDto MarketingInfo { get; set; }
    public AfterSalesOrderInfo AfterSalesOrderInfo { get; set; }
}

/// <summary>The activity a goods line was bought in.</summary>
public class MarketingInfoDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string Tag { get; set; }
    public ShopMarketingType Type { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
}

/// <summary>The after-sale request of a goods line.</summary>
public class AfterSalesOrderInfo
{
    public Guid Id { get; set; }
    public decimal RefundAmount { get; set; }
    public string Reason { get; set; }
    public RefundStatus Status { get; set; }
    public string AuditRemark { get; set; }
    public DateTime CreationTime { get; set; }
}

/// <summary>An order's id and status after a change.</summary>
public class OrderCreateUpdateResponseDto
{
    public Guid OrderId { get; set; }
    public string OrderStatus { get; set; }
}

/// <summary>New status of an order (Delivered with its parcel, or Completed).</summary>
public class UpdateOrderStatusRequestDto
{
    public OrderStatus OrderStatus { get; set; }
    public string ExpressCompany { get; set; }
    public string ExpressNo { get; set; }
}

/// <summary>New remark of an order.</summary>
public class UpdateOrderRemarkRequestDto
{
    public string Remark { get; set; }
}

/// <summary>New price of an unpaid order: goods amount and freight.</summary>
public class UpdateOrderPriceRequestDto
{
    public decimal OrderAmount { get; set; }
    public decimal FreightAmount { get; set; }
}

/// <summary>New consignee of an order not yet sent out.</summary>
public class UpdateOrderAddressRequestDto
{
    public string ConsigneeName { get; set; }
    public string ConsigneeMobilePhone { get; set; }
    public string ConsigneeRegion { get; set; }
    public string ConsigneeRegionName { get; set; }
    public string ConsigneeDetail { get; set; }
}

/// <summary>One order with its consignee and goods lines.</summary>
public class OrdersDto
{
    public Guid OrderId { get; set; }
    public string OrderCode { get; set; }
    public Guid UserId { get; set; }
    public string OrderStatus { get; set; }
    public string RefundStatus { get; set; }
    public decimal OrderAmount { get; set; }
    public decimal FreightAmount { get; set; }
    public decimal ExpectedAmount { get; set; }
    public decimal ActuallyAmount { get; set; }
    public string Remark { get; set; }
    public string ExpressCompany { get; set; }
    public string ExpressNo { get; set; }
    public DateTime CreationTime { get; set; }
    public DateTime? PaymentTime { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public DateTime? CancelTime { get; set; }
    public OrderAddressDto Address { get; set; }
    public List<ShopOrderGoodsDto> ShopOrderGoodsDtos { get; set; } = new();
}

/// <summary>Review of an after-sale request: Pass or Reject.</summary>
public class AfterSaleStatusChangeRequestDto
{
    public RefundStatus Status { get; set; }
    public string Remark { get; set; }
}

/// <summary>The reviewed after-sale request.</summary>
public class AfterSaleStatusChangeResponseDto
{
    public Guid AfterSalesOrderId { get; set; }
    public Guid OrderId { get; set; }
    public RefundStatus Status { get; set; }
    public decimal RefundAmount { get; set; }
}
