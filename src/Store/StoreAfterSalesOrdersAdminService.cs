/*
 * Lets a store user review an after-sales request on an order that belongs to their store. The
 * single method checks ownership through a chain that runs from the after-sales order to its store
 * order and then to the caller's membership in that store. It then hands the status change to the
 * shop-level after-sales service. When the request is passed, it also records a split refund
 * application against the store's payment channel, using the order id and refund amount that the
 * shop service returns.
 */
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Dto.Admin;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Exceptions;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// 管理订单-售后服务
/// 
/// </summary>
public class StoreAfterSalesOrdersAdminService : ApplicationService, IStoreAfterSalesOrdersAdminService
{
    #region 属性

    private readonly QuaviNia.XTime.Shop.Order.IAfterSalesOrdersRepository _afterSalesOrdersRepository;
    private readonly IStoreOrdersRepository _storeOrdersRepository;
    private readonly IStoresRepository _storesRepository;
    private readonly IStoreUsersRepository _storeUsersRepository;
    private readonly IStorePaymentChannelsRepository _paymentChannelsRepository;
    private readonly IShopAfterSalesOrdersAdminAppService _shopAfterSalesOrdersAdminAppService;
    private readonly IApplicationClientsRepository _applicationClientsRepository;
    private readonly IOrderPaySplitRefundApplyRepository _orderPaySplitRefundApplyRepository;

    #endregion 属性

    public StoreAfterSalesOrdersAdminService(QuaviNia.XTime.Shop.Order.IAfterSalesOrdersRepository afterSalesOrdersRepository,
        IStoreOrdersRepository storeOrdersRepository,
        IStoresRepository storesRepository,
        IStoreUsersRepository storeUsersRepository,
        IStorePaymentChannelsRepository paymentChannelsRepository,
        IShopAfterSalesOrdersAdminAppService shopAfterSalesOrdersAdminAppService,
        IApplicationClientsRepository applicationClientsRepository,
        IOrderPaySplitRefundApplyRepository orderPaySplitRefundApplyRepository)
    {
        _afterSalesOrdersRepository = afterSalesOrdersRepository;
        _storeOrdersRepository = storeOrdersRepository;
        _storesRepository = storesRepository;
        _storeUsersRepository = storeUsersRepository;
        _paymentChannelsRepository = paymentChannelsRepository;
        _shopAfterSalesOrdersAdminAppService = shopAfterSalesOrdersAdminAppService;
        _applicationClientsRepository = applicationClientsRepository;
        _orderPaySplitRefundApplyRepository = orderPaySplitRefundApplyRepository;
    }

    #region 方法

    /// <summary>
    /// 售后审核
    /// 
    /// </summary>
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.AfterSaleStatusChangeResponseDto> AfterSaleStatusChangeAsync(Guid id, AfterSaleStatusChangeRequestDto input)
    {
        var response = new QuaviNia.XTime.Shop.Order.Dto.Admin.AfterSaleStatusChangeResponseDto();
        // The after-sales order must belong to a store order of a store the caller works in.
        var afterSalesOrder = await _afterSalesOrdersRepository.FindAsync(id).ConfigureAwait(false)
            ?? throw new DataNotExistsErrorException("afterSalesOrder");
        // The after-sales order's TotalOrderId is matched against the store order's OrderId to
        // find which store owns it.
        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == afterSalesOrder.TotalOrderId).ConfigureAwait(false)
            ?? throw new DataNotExistsErrorException("storeOrder");
        // Membership is checked against the order's own store, so a user who belongs to several
        // stores can act on orders of any of them.
        var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false)
            ?? throw new UserNotInTheStoreErrorException("storeUser");
        // A passed request is refunded through the store's payment channel: the refund waits
        // there for the provider's result notice.
        PaymentChannels paymentChannel = null;
        // The channel is looked up before the shop service is called, so a store without a channel
        // fails before any status change is made.
        if (input.Status == RefundStatus.Pass)
        {
            paymentChannel = await _paymentChannelsRepository.FindAsync(x => x.StoreId == storeOrder.StoreId).ConfigureAwait(false)
                ?? throw new DataNotExistsErrorException(nameof(paymentChannel));
        }
        // The shop service performs the actual status change, and its response supplies the
        // OrderId and RefundAmount used for the refund record.
        response = await _shopAfterSalesOrdersAdminAppService.AfterSaleStatusChangeAsync(id, input).ConfigureAwait(false);
        // paymentChannel is set only when the status was Pass, so any other status writes no
        // refund application.
        if (paymentChannel != null)
        {
            // Two fresh Guids are generated here: the first is the record id, and the second is
            // formatted as "N" (32 hex digits without hyphens) and passed as its own value; the
            // record also carries the after-sales order id.
            await _orderPaySplitRefundApplyRepository.InsertAsync(new OrderPaySplitRefundApply(GuidGenerator.Create(), id, response.OrderId,
                paymentChannel.Id, GuidGenerator.Create().ToString("N"), response.RefundAmount)).ConfigureAwait(false);
        }
        return response;
    }

    #endregion 方法
}
