/*
 * Declares store order contracts. Staff read and change their store's orders. Buyers open
 * after-sales requests on store orders, with a provider refund callback. Staff change an
 * after-sales order's status.
 */
using QuaviNia.XTime.Shop.Order.Dto.Admin;
using QuaviNia.XTime.Shop.Shop.Dto.ShopAfterSalesOrder;
using QuaviNia.XTime.Store.Store.App.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Store;

/// <summary>The caller's store's orders, for its staff.</summary>
public interface IStoreOrdersStoreService : IApplicationService
{
    Task<PagedResultDto<OrdersPageResponseDto>> GetOrdersPageAsync(OrdersPageRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderStatusAsync(Guid id, UpdateOrderStatusRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderRemarkAsync(Guid id, UpdateOrderRemarkRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderPriceAsync(Guid id, UpdateOrderPriceRequestDto input);
    Task<OrderCreateUpdateResponseDto> UpdateOrderAddressAsync(Guid id, UpdateOrderAddressRequestDto input);
    Task<OrdersDto> GetOrderAsync(Guid id);
    /// <summary>
    /// Unlike the other writes here, closing returns a plain string rather than an
    /// OrderCreateUpdateResponseDto.
    /// </summary>
    Task<string> CloseOrderAsync(Guid id);
}

/// <summary>Buyers' after-sales of store orders, and the provider's refund notices.</summary>
public interface IStoreAfterSalesOrdersAppService : IApplicationService
{
    /// <summary>
    /// The request names the order, a single goods line of it, the amount to refund and a reason.
    /// </summary>
    Task<CreateShopAfterSalesOrderResponseDto> StoreCreateAfterSalesOrderAsync(CreateStoreAfterSalesOrderRequestDto input);
    /// <summary>
    /// Takes only the payment channel id, as a string, and returns no value.
    /// </summary>
    Task StoreAfterSaleOrderPaySplitRefundCallBackAsync(string paymentChannelsId);
}

/// <summary>Review of a store's after-sales orders by its staff.</summary>
public interface IStoreAfterSalesOrdersAdminService : IApplicationService
{
    Task<AfterSaleStatusChangeResponseDto> AfterSaleStatusChangeAsync(Guid id, AfterSaleStatusChangeRequestDto input);
}
