/*
 * Lets a signed-in user open an after-sales request on an order bought through a store, and
 * handles the payment provider's refund-result notice for such requests. Creation checks that the
 * order belongs to the caller and that its total order is linked to an existing store, then hands
 * the request to the shop after-sales service. The anonymous callback reads the posted form and
 * finds the payment channel across all tenants to get its certificate file name. It then switches
 * to that channel's tenant, checks the notice with the payment library and forwards the checked
 * result to the shop service. A failed check or any exception answers status 500 with "FAIL";
 * success answers "OK".
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using QuaviNia.BaoFu.Common;
using QuaviNia.BaoFu.Payment;
using QuaviNia.BaoFu.Payment.Dtos;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Shop;
using QuaviNia.XTime.Shop.Shop.Dto.ShopAfterSalesOrder;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Store.App.Dtos;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// 门店售后单服务
    /// </summary>
    public class StoreAfterSalesOrdersAppService : ApplicationService, IStoreAfterSalesOrdersAppService
    {
        /// <summary>
        /// Does the real after-sales creation and refund processing; this class only checks the
        /// order or the notice and then delegates.
        /// </summary>
        private readonly IShopAfterSalesOrdersAppService _shopAfterSalesOrdersAppService;
        private readonly IStoreOrdersRepository _storeOrdersRepository;
        private readonly IStoresRepository _storesRepository;
        private readonly IStorePaymentChannelsRepository _paymentChannelsRepository;
        private readonly IOrdersRepository _ordersRepository;
        private readonly IApplicationClientsRepository _applicationClientsRepository;
        /// <summary>
        /// Gives the callback the raw posted form and lets it write the plain-text reply directly.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Used to switch off the multi-tenant filter so the anonymous callback can find a channel
        /// before any tenant is set.
        /// </summary>
        private readonly IDataFilter _dataFilter;
        public StoreAfterSalesOrdersAppService(IShopAfterSalesOrdersAppService shopAfterSalesOrdersAppService,
             IStoreOrdersRepository storeOrdersRepository,
             IStoresRepository storesRepository,
             IStorePaymentChannelsRepository paymentChannelsRepository,
             IOrdersRepository ordersRepository,
             IApplicationClientsRepository applicationClientsRepository,
            IHttpContextAccessor httpContextAccessor,
            IDataFilter dataFilter
            )
        {
            _shopAfterSalesOrdersAppService = shopAfterSalesOrdersAppService;
            _storeOrdersRepository = storeOrdersRepository;
            _storesRepository = storesRepository;
            _paymentChannelsRepository = paymentChannelsRepository;
            _ordersRepository = ordersRepository;
            _applicationClientsRepository = applicationClientsRepository;
            _httpContextAccessor = httpContextAccessor;
            _dataFilter = dataFilter;
        }
        /// <summary>
        /// 售后单创建  
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<CreateShopAfterSalesOrderResponseDto> StoreCreateAfterSalesOrderAsync(CreateStoreAfterSalesOrderRequestDto input)
        {
            CreateShopAfterSalesOrderResponseDto response = new CreateShopAfterSalesOrderResponseDto();
            // The caller's own order, bought at a store, goes on to the shop's after-sales.
            Orders order = await _ordersRepository.FindAsync(x => x.Id == input.OrderId).ConfigureAwait(false);
            // An order of another user gets the same not-exists error as a missing one, so the two
            // cases look alike to the caller.
            if (order == null || order.UserId != CurrentUser.Id)
            {
                throw new DataNotExistsErrorException(nameof(order));
            }
            // Store orders are keyed by the total order id, not by the id of this order, hence the
            // lookup through TotalOrderId.
            StoreOrders storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
            // A missing store link and a missing store both raise the same error; the store is
            // only checked for existence.
            if (storeOrder == null || await _storesRepository.FindAsync(x => x.Id == storeOrder.StoreId).ConfigureAwait(false) == null)
            {
                throw new DataNotExistsErrorException(nameof(storeOrder));
            }
            // Passes on only these four fields; the refund amount is forwarded as given, with no
            // range check in this method.
            response = await _shopAfterSalesOrdersAppService.CreateAfterSalesOrderAsync(new CreateShopAfterSalesOrderRequestDto()
            {
                OrderId = input.OrderId,
                ShopOrderGoodsId = input.ShopOrderGoodsId,
                RefundAmount = input.RefundAmount,
                Reason = input.Reason,
            }).ConfigureAwait(false);
            return response;
        }
        /// <summary>
        /// 门店手动退款结果回调
        /// </summary>
        /// <param name="paymentChannelsId"></param>
        /// <returns></returns>
        [AllowAnonymous]
        public async Task StoreAfterSaleOrderPaySplitRefundCallBackAsync(string paymentChannelsId)
        {
            try
            {
                // A form key with several values is flattened by StringValues.ToString into one
                // comma-joined string; a request without a form body throws here and ends in the
                // catch.
                Dictionary<string, string> parameters = _httpContextAccessor.HttpContext.Request.Form.ToDictionary(f => f.Key, f => f.Value.ToString());

                // The same JSON string is logged and used as the Content checked below, so it must
                // hold exactly the posted fields.
                string jsonParameters = JsonHelper.SerializeObject(parameters);

                Logger.LogInformation("-----App：StoreAfterSaleOrderPaySplitRefundCallBackAsync，门店退款结果回调，paymentChannelsId：{PaymentChannelsId}，content：{Content}！", paymentChannelsId, jsonParameters);
                PaymentChannels paymentChannel;
                // The scope closes right after the lookup, so later queries are tenant-filtered
                // again.
                using (_dataFilter.Disable<IMultiTenant>())
                {
                    // Guid.Parse throws on a malformed id, and a missing channel makes the next
                    // line throw; both end in the catch with "FAIL".
                    paymentChannel = await _paymentChannelsRepository.FindAsync(x => x.Id == Guid.Parse(paymentChannelsId)).ConfigureAwait(false);
                }

                // The channel config is JSON; only its certificate file name is used by this
                // callback.
                StorePaymentChannelsConfigDto paymentConfig = JsonHelper.Deserialize<StorePaymentChannelsConfigDto>(paymentChannel.Config);
                Logger.LogInformation("paymentConfig:{CerFileName}", paymentConfig.CerFileName);
                RefundNotifyValidRequestDto validRequestDto = new RefundNotifyValidRequestDto()
                {
                    CerFileName = paymentConfig.CerFileName,
                    Content = jsonParameters,
                };
                // Sets the tenant from the channel so the shop service call below works on that
                // tenant's data.
                CurrentTenant.Change(paymentChannel.TenantId);
                Logger.LogInformation("门店退款结果回调开始校验数据,validRequestDto:{ValidRequestDto}", JsonHelper.SerializeObject(validRequestDto));
                QuaviNia.BaoFu.Common.ResponseData<RefundNotifyValidResponseDto> validResponseData = RealTimeIndependentRefundNotify.ValidData(validRequestDto);

                // On a failed check the shop service is never called and the notice is not
                // acknowledged.
                if (!validResponseData.Success)
                {
                    Logger.LogError("门店退款结果回调数据验证失败，ErrCode,{ErrCode},ErrMsg:{ErrMsg}", validResponseData.ErrorCode, validResponseData.ErrorMsg);
                    _httpContextAccessor.HttpContext.Response.StatusCode = 500;//HTTP 错误，如 403 或 500
                    await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false); //响应失败消息
                    return;
                }
                AfterSaleOrderPaySplitRefundCallBackRequestDto afterSaleOrderPaySplitRefundCallBackRequestDto = new AfterSaleOrderPaySplitRefundCallBackRequestDto();
                // Copies the matching properties of the checked result into the shop service's
                // request object.
                JsonHelper.CopyProperties(validResponseData.Result, afterSaleOrderPaySplitRefundCallBackRequestDto);
                Logger.LogInformation("门店退款结果回调开始请求订单回调方法");
                await _shopAfterSalesOrdersAppService.AfterSaleOrderPaySplitRefundCallBackAsync(afterSaleOrderPaySplitRefundCallBackRequestDto).ConfigureAwait(false);
                // The provider stops resending the notice once it reads OK.
                await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                return;
            }
            catch (Exception e)
            {
                // Covers every step above, from reading the form to the shop service call, so any
                // failure leaves the notice unacknowledged.
                Logger.LogError(e, "门店退款结果回调异常");
                _httpContextAccessor.HttpContext.Response.StatusCode = 500;//HTTP 错误，如 403 或 500
                await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false); //响应失败消息
            }
        }
    }
}
