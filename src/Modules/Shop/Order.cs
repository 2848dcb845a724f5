/*
 * Models shop orders with their goods lines, consignees, parcels, after-sale requests and provider
 * refunds, all linked by OrderId, and implements the shop-side services that change them.
 * ShopOrdersAdminAppService loads an order through GetEntityAsync, checks its status text against
 * OrderStatus names, edits fields and saves. Each status change goes through SetStatusAsync, which
 * writes the name onto the order and the enum value onto each goods line.
 * ShopAfterSalesOrdersAdminAppService moves a request from Apply to Pass or Reject and copies the
 * result into the order's RefundStatus, which UpdateOrderStatusAsync reads to refuse shipping or
 * completing while it is Apply or Pass.
 */
using QuaviNia.XTime.Shop.Order.Dto.Admin;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>State of an order and of its goods lines (orders keep the name as text).</summary>
public enum OrderStatus
{
    /// <summary>Placed, not paid.</summary>
    WaitPay = 1,
    /// <summary>Closed before payment.</summary>
    Closed = 2,
    /// <summary>Paid, waiting to be sent out.</summary>
    Paid = 3,
    /// <summary>Sent out.</summary>
    Delivered = 4,
    /// <summary>Received by the buyer.</summary>
    Completed = 5,
    /// <summary>Refunded after sale.</summary>
    Refund = 6
}

/// <summary>One goods line of an order: the SKU, how many, and the activity it was bought in.</summary>
public class OrderGoods : Entity<Guid>
{
    /// <summary>
    /// The order, goods, SKU and activity links are fixed at creation by their protected setters.
    /// MarketingId is nullable, so a line can carry no activity.
    /// </summary>
    public virtual Guid OrderId { get; protected set; }
    public virtual Guid GoodsId { get; protected set; }
    public virtual Guid SKUId { get; protected set; }
    public virtual Guid? MarketingId { get; protected set; }
    public virtual string GoodsName { get; set; }
    public virtual string Specifications { get; set; }
    public virtual decimal Price { get; set; }
    public virtual int Count { get; set; }
    /// <summary>
    /// Unlike Orders.OrderStatus, this is the enum itself. SetStatusAsync overwrites it on every
    /// line of an order whenever the order's status changes, so lines follow their order.
    /// </summary>
    public virtual OrderStatus OrderStatus { get; set; }

    protected OrderGoods() { }

    public OrderGoods(Guid id, Guid orderId, Guid goodsId, Guid skuId, Guid? marketingId, string goodsName, string specifications,
        decimal price, int count, OrderStatus orderStatus) : base(id)
    {
        OrderId = orderId;
        GoodsId = goodsId;
        SKUId = skuId;
        MarketingId = marketingId;
        GoodsName = goodsName;
        Specifications = specifications;
        Price = price;
        Count = count;
        OrderStatus = orderStatus;
    }
}

/// <summary>The orders' goods lines.</summary>
public interface IOrderGoodsRepository : IRepository<OrderGoods, Guid> { }

/// <summary>Quick order lists.</summary>
public enum OrderTypes
{
    /// <summary>Paid, not sent out, no after-sale.</summary>
    ToBeDistributed = 0,
    /// <summary>Not paid.</summary>
    NoPay = 1
}

/// <summary>After-sale state of an order (kept as text) and of an after-sales order.</summary>
public enum RefundStatus
{
    /// <summary>No after-sale.</summary>
    Normal = 0,
    /// <summary>Asked for, waiting for review.</summary>
    Apply = 1,
    /// <summary>Passed on review; the refund is with the payment provider.</summary>
    Pass = 2,
    /// <summary>Refused on review.</summary>
    Reject = 3,
    /// <summary>Refunded.</summary>
    Refunded = 4,
    /// <summary>Refunded after the goods were sent back.</summary>
    SoldRefunded = 5,
    /// <summary>Partly refunded.</summary>
    PartRefunded = 6,
    /// <summary>Return of goods refused.</summary>
    HaveALotOfReturnRefused = 7,
    /// <summary>Withdrawn by the buyer.</summary>
    Cancel = 8
}

/// <summary>
/// An order of one supplier's goods, part of a total order (one payment). OrderStatus and
/// RefundStatus hold <see cref="OrderStatus"/> and <see cref="Order.RefundStatus"/> names.
/// </summary>
public class Orders : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// Through IMultiTenant, ABP's data filter limits repository queries on orders to the current
    /// tenant.
    /// </summary>
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid UserId { get; protected set; }
    public virtual Guid TotalOrderId { get; protected set; }
    public virtual Guid? SupplierId { get; set; }
    public virtual Guid? CashierUserId { get; set; }
    public virtual Guid? RefereeInviterUserId { get; set; }
    public virtual string OrderCode { get; protected set; }
    /// <summary>
    /// Holds an OrderStatus name such as "Paid". The services compare it with nameof values, and
    /// UpdateOrderStatusAsync parses it with Enum.Parse, which throws if the text is not a defined
    /// name.
    /// </summary>
    public virtual string OrderStatus { get; set; }
    /// <summary>
    /// Starts as "Normal" and is rewritten to "Pass" or "Reject" by AfterSaleStatusChangeAsync.
    /// While it reads "Apply" or "Pass", UpdateOrderStatusAsync refuses every change.
    /// </summary>
    public virtual string RefundStatus { get; set; }
    /// <summary>1 a platform order, 0 a store's own.</summary>
    public virtual int IsPlatformOrder { get; set; }
    /// <summary>
    /// Set to true when the order moves to Delivered. From then on UpdateOrderAddressAsync refuses
    /// to change the consignee.
    /// </summary>
    public virtual bool IfSendOut { get; set; }
    public virtual bool IfApply { get; set; }
    public virtual decimal OrderAmount { get; set; }
    public virtual decimal FreightAmount { get; set; }
    /// <summary>
    /// Always OrderAmount plus FreightAmount when set by the constructor or UpdateOrderPriceAsync;
    /// ActuallyAmount is not touched by either.
    /// </summary>
    public virtual decimal ExpectedAmount { get; set; }
    public virtual decimal ExpectedIntegral { get; set; }
    public virtual decimal ActuallyAmount { get; set; }
    public virtual DateTime? PaymentTime { get; set; }
    public virtual DateTime? DeliveryTime { get; set; }
    public virtual DateTime? CancelTime { get; set; }
    public virtual DateTime? RefundTime { get; set; }
    public virtual string ExpressNo { get; set; }
    public virtual string ExpressState { get; set; }
    public virtual string ExpressCompany { get; set; }
    public virtual decimal? RefundPrice { get; set; }
    public virtual string RefundReason { get; set; }
    public virtual string RefundRemarks { get; set; }
    public virtual string Remark { get; set; }

    protected Orders() { }

    public Orders(Guid id, Guid? tenantId, Guid userId, Guid totalOrderId, string orderCode, OrderStatus orderStatus, decimal orderAmount, decimal freightAmount)
        : base(id)
    {
        TenantId = tenantId;
        UserId = userId;
        TotalOrderId = totalOrderId;
        OrderCode = orderCode;
        // The status is kept as its name, so WaitPay is stored as the text "WaitPay".
        OrderStatus = orderStatus.ToString();
        RefundStatus = Order.RefundStatus.Normal.ToString();
        OrderAmount = orderAmount;
        FreightAmount = freightAmount;
        // For example, an order amount of 100 and freight of 8 give an ExpectedAmount of 108.
        ExpectedAmount = orderAmount + freightAmount;
    }
}

/// <summary>A total order: the one payment over a buyer's orders.</summary>
public class TotalOrders : CreationAuditedAggregateRoot<Guid>
{
    public virtual Guid UserId { get; protected set; }

    protected TotalOrders() { }

    public TotalOrders(Guid id, Guid userId) : base(id) => UserId = userId;
}

/// <summary>The consignee of an order.</summary>
public class OrderAddresses : Entity<Guid>
{
    public virtual Guid OrderId { get; protected set; }
    public virtual string ConsigneeName { get; set; }
    public virtual string ConsigneeMobilePhone { get; set; }
    /// <summary>Region codes (province, city, county).</summary>
    public virtual string ConsigneeRegion { get; set; }
    public virtual string ConsigneeRegionName { get; set; }
    public virtual string ConsigneeDetail { get; set; }

    protected OrderAddresses() { }

    /// <summary>
    /// Only the ids are set here. The consignee fields are filled in afterwards, as
    /// UpdateOrderAddressAsync does before inserting the row.
    /// </summary>
    public OrderAddresses(Guid id, Guid orderId) : base(id) => OrderId = orderId;
}

/// <summary>A parcel sent out for an order.</summary>
public class OrderLogistics : CreationAuditedEntity<Guid>
{
    public virtual Guid OrderId { get; protected set; }
    public virtual string ExpressCompany { get; protected set; }
    public virtual string ExpressNo { get; protected set; }

    protected OrderLogistics() { }

    /// <summary>
    /// Every field has a protected setter, so a parcel row is never edited. Each delivery with an
    /// express number adds a new row instead.
    /// </summary>
    public OrderLogistics(Guid id, Guid orderId, string expressCompany, string expressNo) : base(id)
    {
        OrderId = orderId;
        ExpressCompany = expressCompany;
        ExpressNo = expressNo;
    }
}

/// <summary>A buyer's after-sale request over one goods line of an order.</summary>
public class AfterSalesOrders : CreationAuditedAggregateRoot<Guid>
{
    public virtual Guid OrderId { get; protected set; }
    public virtual Guid TotalOrderId { get; protected set; }
    public virtual Guid ShopOrderGoodsId { get; protected set; }
    /// <summary>
    /// The refund amount and reason are fixed when the buyer applies; the review only changes
    /// Status and AuditRemark.
    /// </summary>
    public virtual decimal RefundAmount { get; protected set; }
    public virtual string Reason { get; protected set; }
    public virtual RefundStatus Status { get; set; }
    public virtual string AuditRemark { get; set; }

    protected AfterSalesOrders() { }

    public AfterSalesOrders(Guid id, Guid orderId, Guid totalOrderId, Guid shopOrderGoodsId, decimal refundAmount, string reason) : base(id)
    {
        OrderId = orderId;
        TotalOrderId = totalOrderId;
        ShopOrderGoodsId = shopOrderGoodsId;
        RefundAmount = refundAmount;
        Reason = reason;
        // A new request always starts in Apply, which is the only state AfterSaleStatusChangeAsync
        // accepts for review.
        Status = RefundStatus.Apply;
    }
}

/// <summary>
/// A refund handed to the payment provider for a passed after-sale, through a store's payment
/// channel. OutRequestNo names it to the provider; Status 0 waiting, 1 refunded, 2 failed.
/// </summary>
public class OrderPaySplitRefundApply : CreationAuditedAggregateRoot<Guid>
{
    public virtual Guid AfterSalesOrderId { get; protected set; }
    public virtual Guid OrderId { get; protected set; }
    public virtual Guid PaymentChannelsId { get; protected set; }
    public virtual string OutRequestNo { get; protected set; }
    public virtual decimal RefundAmount { get; protected set; }
    public virtual int Status { get; set; }
    public virtual string TradeNo { get; set; }
    public virtual string FinishTime { get; set; }

    protected OrderPaySplitRefundApply() { }

    /// <summary>
    /// Status is left at the int default 0, which the class comment calls waiting. TradeNo and
    /// FinishTime stay null until set later.
    /// </summary>
    public OrderPaySplitRefundApply(Guid id, Guid afterSalesOrderId, Guid orderId, Guid paymentChannelsId, string outRequestNo, decimal refundAmount) : base(id)
    {
        AfterSalesOrderId = afterSalesOrderId;
        OrderId = orderId;
        PaymentChannelsId = paymentChannelsId;
        OutRequestNo = outRequestNo;
        RefundAmount = refundAmount;
    }
}

/// <summary>The orders.</summary>
public interface IOrdersRepository : IRepository<Orders, Guid> { }

/// <summary>The total orders.</summary>
public interface ITotalOrdersRepository : IRepository<TotalOrders, Guid> { }

/// <summary>The orders' consignees.</summary>
public interface IOrderAddressesRepository : IRepository<OrderAddresses, Guid> { }

/// <summary>The orders' parcels.</summary>
public interface IOrderLogisticsRepository : IRepository<OrderLogistics, Guid> { }

/// <summary>The after-sales orders.</summary>
public interface IAfterSalesOrdersRepository : IRepository<AfterSalesOrders, Guid> { }

/// <summary>The refunds handed to the payment provider.</summary>
public interface IOrderPaySplitRefundApplyRepository : IRepository<OrderPaySplitRefundApply, Guid> { }

/// <summary>Shop-side order management (called by the store order services).</summary>
public interface IShopOrdersAdminAppService : IApplicationService
{
    Task<OrderCreateUpdateResponseDto> UpdateOrderStatusAsync(Guid id, UpdateOrderStatusRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderRemarkAsync(Guid id, UpdateOrderRemarkRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderPriceAsync(Guid id, UpdateOrderPriceRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderAddressAsync(Guid id, UpdateOrderAddressRequestDto input);
    Task<OrdersDto> GetOrderAsync(Guid id);
    /// <summary>
    /// Returns the order's new status text, not a DTO.
    /// </summary>
    Task<string> CloseOrderAsync(Guid id);
}

/// <summary>Shop-side review of after-sales orders.</summary>
public interface IShopAfterSalesOrdersAdminAppService : IApplicationService
{
    Task<AfterSaleStatusChangeResponseDto> AfterSaleStatusChangeAsync(Guid id, AfterSaleStatusChangeRequestDto input);
}

/// <summary>
/// Order changes with their status rules: a paid order can be sent out (Delivered, with its
/// parcel) and a sent one completed; only an unpaid order changes price or closes; the address
/// changes until the order is sent out.
/// </summary>
public class ShopOrdersAdminAppService(IOrdersRepository ordersRepository, IOrderGoodsRepository orderGoodsRepository,
    IOrderAddressesRepository orderAddressesRepository, IOrderLogisticsRepository orderLogisticsRepository)
    : ApplicationService, IShopOrdersAdminAppService
{
    /// <summary>
    /// Accepts only Paid to Delivered and Delivered to Completed. For example, a Paid order asked
    /// to become Completed, or a Paid order whose RefundStatus is "Apply" asked to become
    /// Delivered, throws ParameterValueErrorException and nothing is saved.
    /// </summary>
    public virtual async Task<OrderCreateUpdateResponseDto> UpdateOrderStatusAsync(Guid id, UpdateOrderStatusRequestDto input)
    {
        var order = await GetEntityAsync(id).ConfigureAwait(false);
        // Throws if the stored text is not an OrderStatus name, before any rule is checked.
        var from = System.Enum.Parse<OrderStatus>(order.OrderStatus);
        var allowed = (from, input.OrderStatus) is (OrderStatus.Paid, OrderStatus.Delivered) or (OrderStatus.Delivered, OrderStatus.Completed);
        if (!allowed || order.RefundStatus is nameof(RefundStatus.Apply) or nameof(RefundStatus.Pass))
            throw new ParameterValueErrorException($"{nameof(input.OrderStatus)}: {from} -> {input.OrderStatus}");
        // On delivery the order gets its send-out flag, time and express details even when
        // ExpressNo is empty.
        if (input.OrderStatus == OrderStatus.Delivered)
        {
            order.IfSendOut = true;
            order.DeliveryTime = Clock.Now;
            order.ExpressCompany = input.ExpressCompany;
            order.ExpressNo = input.ExpressNo;
            // A parcel row is written only when there is an express number; an express company
            // alone adds no row.
            if (!string.IsNullOrEmpty(input.ExpressNo))
                await orderLogisticsRepository.InsertAsync(new OrderLogistics(GuidGenerator.Create(), id, input.ExpressCompany, input.ExpressNo)).ConfigureAwait(false);
        }
        // Runs after the delivery fields are set, so the single order update inside SetStatusAsync
        // saves them together with the new status.
        await SetStatusAsync(order, input.OrderStatus).ConfigureAwait(false);
        return Response(order);
    }

    /// <summary>
    /// No status check applies, so even a closed or completed order takes a new remark.
    /// </summary>
    public virtual async Task<OrderCreateUpdateResponseDto> UpdateOrderRemarkAsync(Guid id, UpdateOrderRemarkRequestDto input)
    {
        var order = await GetEntityAsync(id).ConfigureAwait(false);
        order.Remark = input.Remark;
        await ordersRepository.UpdateAsync(order).ConfigureAwait(false);
        return Response(order);
    }

    public virtual async Task<OrderCreateUpdateResponseDto> UpdateOrderPriceAsync(Guid id, UpdateOrderPriceRequestDto input)
    {
        var order = await GetEntityAsync(id).ConfigureAwait(false);
        // Only an unpaid order can be repriced; a Paid or Closed order throws.
        if (order.OrderStatus != nameof(OrderStatus.WaitPay))
            throw new ParameterValueErrorException($"{nameof(order.OrderStatus)}: {order.OrderStatus}");
        // Zero is allowed for either amount. The exception names OrderAmount whichever of the two
        // is negative.
        if (input.OrderAmount < 0 || input.FreightAmount < 0)
            throw new ParameterValueErrorException(nameof(input.OrderAmount));
        order.OrderAmount = input.OrderAmount;
        order.FreightAmount = input.FreightAmount;
        // Recomputed from the new values. For example, 90 and 10 give 100, whatever the old total
        // was.
        order.ExpectedAmount = input.OrderAmount + input.FreightAmount;
        await ordersRepository.UpdateAsync(order).ConfigureAwait(false);
        return Response(order);
    }

    public virtual async Task<OrderCreateUpdateResponseDto> UpdateOrderAddressAsync(Guid id, UpdateOrderAddressRequestDto input)
    {
        var order = await GetEntityAsync(id).ConfigureAwait(false);
        // Allowed only while the order is not sent out and is WaitPay or Paid. Closed, Delivered,
        // Completed and Refund orders throw.
        if (order.IfSendOut || order.OrderStatus is not (nameof(OrderStatus.WaitPay) or nameof(OrderStatus.Paid)))
            throw new ParameterValueErrorException($"{nameof(order.OrderStatus)}: {order.OrderStatus}");
        // Works on the first consignee row of the order: it inserts a new one when none exists and
        // otherwise updates it in place.
        var address = await orderAddressesRepository.FirstOrDefaultAsync(x => x.OrderId == id).ConfigureAwait(false);
        var isNew = address == null;
        address ??= new OrderAddresses(GuidGenerator.Create(), id);
        address.ConsigneeName = input.ConsigneeName;
        address.ConsigneeMobilePhone = input.ConsigneeMobilePhone;
        address.ConsigneeRegion = input.ConsigneeRegion;
        address.ConsigneeRegionName = input.ConsigneeRegionName;
        address.ConsigneeDetail = input.ConsigneeDetail;
        if (isNew) await orderAddressesRepository.InsertAsync(address).ConfigureAwait(false);
        else await orderAddressesRepository.UpdateAsync(address).ConfigureAwait(false);
        // The order itself is unchanged, so the response carries its current status.
        return Response(order);
    }

    /// <summary>
    /// Read-only. Address is always built, with null fields when the order has no consignee row,
    /// and MarketingInfo and AfterSalesOrderInfo stay null on every line.
    /// </summary>
    public virtual async Task<OrdersDto> GetOrderAsync(Guid id)
    {
        var order = await GetEntityAsync(id).ConfigureAwait(false);
        var address = await orderAddressesRepository.FirstOrDefaultAsync(x => x.OrderId == id).ConfigureAwait(false);
        var lines = await orderGoodsRepository.GetListAsync(x => x.OrderId == id).ConfigureAwait(false);
        return new OrdersDto
        {
            OrderId = order.Id, OrderCode = order.OrderCode, UserId = order.UserId, OrderStatus = order.OrderStatus, RefundStatus = order.RefundStatus,
            OrderAmount = order.OrderAmount, FreightAmount = order.FreightAmount, ExpectedAmount = order.ExpectedAmount, ActuallyAmount = order.ActuallyAmount,
            Remark = order.Remark, ExpressCompany = order.ExpressCompany, ExpressNo = order.ExpressNo, CreationTime = order.CreationTime,
            PaymentTime = order.PaymentTime, DeliveryTime = order.DeliveryTime, CancelTime = order.CancelTime,
            Address = new OrderAddressDto
            {
                ConsigneeName = address?.ConsigneeName, ConsigneeMobilePhone = address?.ConsigneeMobilePhone, ProvinceCityCounty = address?.ConsigneeRegion,
                ConsigneeRegionName = address?.ConsigneeRegionName, DetailAddress = address?.ConsigneeDetail
            },
            ShopOrderGoodsDtos = lines.Select(x => new ShopOrderGoodsDto
            {
                Id = x.Id, OrderId = x.OrderId, GoodsId = x.GoodsId, SKUId = x.SKUId, MarketingId = x.MarketingId, GoodsName = x.GoodsName,
                Specifications = x.Specifications, Price = x.Price, Count = x.Count, OrderStatus = x.OrderStatus
            }).ToList()
        };
    }

    /// <summary>
    /// Only an unpaid order closes. It gets a cancel time, then Closed goes onto the order and all
    /// its lines, and "Closed" is returned.
    /// </summary>
    public virtual async Task<string> CloseOrderAsync(Guid id)
    {
        var order = await GetEntityAsync(id).ConfigureAwait(false);
        if (order.OrderStatus != nameof(OrderStatus.WaitPay))
            throw new ParameterValueErrorException($"{nameof(order.OrderStatus)}: {order.OrderStatus}");
        order.CancelTime = Clock.Now;
        await SetStatusAsync(order, OrderStatus.Closed).ConfigureAwait(false);
        return order.OrderStatus;
    }

    /// <summary>
    /// Saves the order before loading its lines, then updates all lines in one UpdateManyAsync
    /// call. An order with no lines only gets the order update.
    /// </summary>
    private async Task SetStatusAsync(Orders order, OrderStatus status)
    {
        order.OrderStatus = status.ToString();
        await ordersRepository.UpdateAsync(order).ConfigureAwait(false);
        var lines = await orderGoodsRepository.GetListAsync(x => x.OrderId == order.Id).ConfigureAwait(false);
        lines.ForEach(x => x.OrderStatus = status);
        await orderGoodsRepository.UpdateManyAsync(lines).ConfigureAwait(false);
    }

    /// <summary>
    /// FindAsync yields null for an unknown id, which becomes DataNotExistsErrorException.
    /// </summary>
    private async Task<Orders> GetEntityAsync(Guid id)
        => await ordersRepository.FindAsync(id).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("order");

    /// <summary>
    /// Carries only the id and the status text as it stands after the change.
    /// </summary>
    private static OrderCreateUpdateResponseDto Response(Orders order) => new() { OrderId = order.Id, OrderStatus = order.OrderStatus };
}

/// <summary>
/// Reviews after-sale requests: only a waiting request (Apply) is passed or refused, and the
/// order's RefundStatus follows.
/// </summary>
public class ShopAfterSalesOrdersAdminAppService(IAfterSalesOrdersRepository afterSalesOrdersRepository, IOrdersRepository ordersRepository)
    : ApplicationService, IShopAfterSalesOrdersAdminAppService
{
    public virtual async Task<AfterSaleStatusChangeResponseDto> AfterSaleStatusChangeAsync(Guid id, AfterSaleStatusChangeRequestDto input)
    {
        var afterSale = await afterSalesOrdersRepository.FindAsync(id).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("afterSalesOrder");
        // For example, a request already in Pass asked to become Reject, or an Apply request asked
        // to become Refunded, throws before anything is saved.
        if (afterSale.Status != RefundStatus.Apply || input.Status is not (RefundStatus.Pass or RefundStatus.Reject))
            throw new ParameterValueErrorException($"{nameof(input.Status)}: {afterSale.Status} -> {input.Status}");
        afterSale.Status = input.Status;
        afterSale.AuditRemark = input.Remark;
        // The request is saved before its order is looked up, so a missing order throws only after
        // this update call.
        await afterSalesOrdersRepository.UpdateAsync(afterSale).ConfigureAwait(false);
        var order = await ordersRepository.FindAsync(afterSale.OrderId).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("order");
        // The order takes the reviewed status by name. "Pass" then blocks UpdateOrderStatusAsync
        // and "Reject" does not. A later review on another line of the same order overwrites this
        // value and the remark.
        order.RefundStatus = input.Status.ToString();
        order.RefundRemarks = input.Remark;
        await ordersRepository.UpdateAsync(order).ConfigureAwait(false);
        // RefundAmount is the amount the buyer asked for; the review does not change it.
        return new AfterSaleStatusChangeResponseDto { AfterSalesOrderId = afterSale.Id, Status = afterSale.Status, RefundAmount = afterSale.RefundAmount, OrderId = order.Id };
    }
}
