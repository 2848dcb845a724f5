using Volo.Abp.Application.Services;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Dto.Admin;
using QuaviNia.XTime.Site.Application;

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

    #region 方法

    /// <summary>
    /// 售后审核
    /// 
    /// </summary>
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.AfterSaleStatusChangeResponseDto> AfterSaleStatusChangeAsync(Guid id, AfterSaleStatusChangeRequestDto input)
    {
        var response = new QuaviNia.XTime.Shop.Order.Dto.Admin.AfterSaleStatusChangeResponseDto();

        return response;
    }

    #endregion 方法
}
