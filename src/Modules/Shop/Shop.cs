/*
 * Handles buyer after-sales. CreateAfterSalesOrderAsync checks the order's status, the goods line,
 * the amount and whether a request is already open. It then writes an AfterSalesOrders row and
 * marks the order as applying. The refund callback finds the refund apply record by its request
 * number and books the result once. On success it marks the after-sale, the order and the goods
 * line refunded.
 */
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Shop.Dto.ShopAfterSalesOrder;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Shop.Shop;

/// <summary>Buyer-side after-sales of the shop.</summary>
public interface IShopAfterSalesOrdersAppService : IApplicationService
{
    Task<CreateShopAfterSalesOrderResponseDto> CreateAfterSalesOrderAsync(CreateShopAfterSalesOrderRequestDto input);

    /// <summary>Books the provider's refund result; true when it was taken (again or for the first time).</summary>
    Task<bool> AfterSaleOrderPaySplitRefundCallBackAsync(AfterSaleOrderPaySplitRefundCallBackRequestDto input);
}

/// <summary>
/// After-sale requests: a paid, sent or completed order's goods line gets one open request at a
/// time, for at most the line's amount. A refund result closes the refund, and on success marks
/// the request, the order and its line refunded.
/// </summary>
public class ShopAfterSalesOrdersAppService(IOrdersRepository ordersRepository, IOrderGoodsRepository orderGoodsRepository,
    IAfterSalesOrdersRepository afterSalesOrdersRepository, IOrderPaySplitRefundApplyRepository refundApplyRepository)
    : ApplicationService, IShopAfterSalesOrdersAppService
{
    public virtual async Task<CreateShopAfterSalesOrderResponseDto> CreateAfterSalesOrderAsync(CreateShopAfterSalesOrderRequestDto input)
    {
        var order = await ordersRepository.FindAsync(input.OrderId).ConfigureAwait(false) ?? throw new DataNotExistsErrorException("order");
        // OrderStatus is stored as the enum member's name, so it is compared against nameof
        // strings.
        if (order.OrderStatus is not (nameof(OrderStatus.Paid) or nameof(OrderStatus.Delivered) or nameof(OrderStatus.Completed)))
            throw new ParameterValueErrorException($"{nameof(order.OrderStatus)}: {order.OrderStatus}");
        var line = await orderGoodsRepository.FirstOrDefaultAsync(x => x.Id == input.ShopOrderGoodsId && x.OrderId == order.Id).ConfigureAwait(false)
            ?? throw new DataNotExistsErrorException("orderGoods");
        // The amount must lie in (0, Price × Count]. A line priced 12.50 with Count 2 allows 0.01
        // up to 25.00, and 0 or 25.01 is rejected.
        if (input.RefundAmount <= 0 || input.RefundAmount > line.Price * line.Count)
            throw new ParameterValueErrorException(nameof(input.RefundAmount));
        // Requests in Apply or Pass count as open; requests in other states do not block a new one
        // for the same line.
        if (await afterSalesOrdersRepository.AnyAsync(x => x.ShopOrderGoodsId == line.Id && (x.Status == RefundStatus.Apply || x.Status == RefundStatus.Pass)).ConfigureAwait(false))
            throw new DataAlreadyExistsErrorException("afterSalesOrder");
        var afterSale = new AfterSalesOrders(GuidGenerator.Create(), order.Id, order.TotalOrderId, line.Id, input.RefundAmount, input.Reason);
        await afterSalesOrdersRepository.InsertAsync(afterSale).ConfigureAwait(false);
        // The order keeps only the latest request's reason and state, even if several of its lines
        // have requests.
        order.IfApply = true;
        order.RefundStatus = nameof(RefundStatus.Apply);
        order.RefundReason = input.Reason;
        await ordersRepository.UpdateAsync(order).ConfigureAwait(false);
        return new CreateShopAfterSalesOrderResponseDto { AfterSalesOrderId = afterSale.Id, OrderId = order.Id, Status = afterSale.Status };
    }

    public virtual async Task<bool> AfterSaleOrderPaySplitRefundCallBackAsync(AfterSaleOrderPaySplitRefundCallBackRequestDto input)
    {
        var apply = await refundApplyRepository.FirstOrDefaultAsync(x => x.OutRequestNo == input.RefundTradeNo).ConfigureAwait(false)
            ?? throw new DataNotExistsErrorException(nameof(input.RefundTradeNo));
        // Any status other than 0 means the result was already booked. A repeated callback returns
        // true without changing anything, so the provider's retries are harmless.
        if (apply.Status != 0)
            return true;
        apply.TradeNo = input.TradeNo;
        apply.FinishTime = input.FinishTime;
        // 1 means the refund went through, and any RefundState other than "SUCCESS" is booked as
        // 2.
        apply.Status = input.RefundState == "SUCCESS" ? 1 : 2;
        await refundApplyRepository.UpdateAsync(apply).ConfigureAwait(false);
        // A failed refund closes only the apply record and leaves the after-sale, the order and
        // the line as they were.
        if (apply.Status != 1)
            return true;
        var afterSale = await afterSalesOrdersRepository.GetAsync(apply.AfterSalesOrderId).ConfigureAwait(false);
        afterSale.Status = RefundStatus.Refunded;
        await afterSalesOrdersRepository.UpdateAsync(afterSale).ConfigureAwait(false);
        var order = await ordersRepository.GetAsync(apply.OrderId).ConfigureAwait(false);
        order.RefundStatus = nameof(RefundStatus.Refunded);
        order.OrderStatus = nameof(OrderStatus.Refund);
        // Refunds add up over the order's lines, and a null total counts as 0. For example, 10
        // after one line plus a 5 refund gives 15.
        order.RefundPrice = (order.RefundPrice ?? 0) + apply.RefundAmount;
        order.RefundTime = Clock.Now;
        await ordersRepository.UpdateAsync(order).ConfigureAwait(false);
        var line = await orderGoodsRepository.GetAsync(afterSale.ShopOrderGoodsId).ConfigureAwait(false);
        // The goods line holds its status as the enum value, while the order holds the name as a
        // string.
        line.OrderStatus = OrderStatus.Refund;
        await orderGoodsRepository.UpdateAsync(line).ConfigureAwait(false);
        return true;
    }
}
