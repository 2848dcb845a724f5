/*
 * Lists and changes shop orders on behalf of a user who works in a store, using store-order rows
 * to tie each order to a store. The listing method finds the caller's store and builds one query
 * that left-joins shop orders with their address, user, total order, referral relationship and
 * store order. It then adds filters taken from the request, the store's channel and the site's
 * attribution setting. After paging, it loads goods, suppliers, marketing, after-sales and
 * logistics data for the page and attaches them in memory. Each of the other methods follows the
 * same path: load the order, find its store order through the order's TotalOrderId, check that the
 * current user belongs to that store, and only then hand the call to the shop admin order service.
 */
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Shop.Extensions;
using QuaviNia.XTime.Shop.Order.Dto.Admin;
using QuaviNia.XTime.Store.Exceptions;
using QuaviNia.XTime.Store.Order;
using QuaviNia.XTime.Store.Supplier;
using QuaviNia.XTime.Store.User;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
using Volo.Abp.Users;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Company.UserCenter;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// Store-facing wrapper over the shop admin order service. CurrentUser and ObjectMapper come from
/// the ABP ApplicationService base class and are used throughout.
/// </summary>
public class StoreOrdersStoreService : ApplicationService, IStoreOrdersStoreService
{
    private readonly ILogger<StoreOrdersStoreService> _logger;
    private readonly ISitesRepository _sitesRepository;
    private readonly IChannelsRepository _channelsRepository;
    private readonly IStoresRepository _storesRepository;
    /// <summary>
    /// Links users to stores. The listing method uses it to find the caller's store, and every
    /// other method uses it to check that the caller belongs to the store that owns the order.
    /// </summary>
    private readonly IStoreUsersRepository _storeUsersRepository;
    /// <summary>
    /// Store-order rows are keyed by a total-order id, not by the id of a single shop order.
    /// Lookups therefore always go through the order's TotalOrderId.
    /// </summary>
    private readonly IStoreOrdersRepository _storeOrdersRepository;
    private readonly IOrdersRepository _ordersRepository;
    private readonly IOrderGoodsRepository _orderGoodsRepository;
    private readonly IOrderAddressesRepository _orderAddressesRepository;
    private readonly IUsersRepository _usersRepository;
    private readonly IGoodsRepository _goodsRepository;
    private readonly ISupplierRepository _supplierRepository;
    private readonly ITotalOrdersRepository _totalOrdersRepository;
    private readonly IOrderLogisticsRepository _orderLogisticsRepository;
    private readonly QuaviNia.XTime.Shop.Marketing.IMarketingRepository _marketingRepository;
    private readonly IAfterSalesOrdersRepository _afterSalesOrdersRepository;
    private readonly IEquityCardDistributionUserRelationshipRepository _relationshipRepository;
    /// <summary>
    /// Does the actual work for status, remark, price, address, detail and close. This class only
    /// checks ownership before calling it.
    /// </summary>
    private readonly Shop.Order.IShopOrdersAdminAppService _shopOrdersAdminAppService;
    /// <summary>
    /// Lets the listing method switch off the IMultiTenant filter so that its joins can read rows
    /// across tenants.
    /// </summary>
    private readonly IDataFilter _dataFilter;

    public StoreOrdersStoreService(
        ILogger<StoreOrdersStoreService> logger,
        ISitesRepository sitesRepository,
        IChannelsRepository channelsRepository,
        IStoresRepository storesRepository,
        IStoreUsersRepository storeUsersRepository,
        IStoreOrdersRepository storeOrdersRepository,
        IOrdersRepository ordersRepository,
        IOrderGoodsRepository orderGoodsRepository,
        IOrderAddressesRepository orderAddressesRepository,
        IUsersRepository usersRepository,
        IGoodsRepository goodsRepository,
        ISupplierRepository supplierRepository,
        ITotalOrdersRepository totalOrdersRepository,
        IOrderLogisticsRepository orderLogisticsRepository,
        QuaviNia.XTime.Shop.Marketing.IMarketingRepository marketingRepository,
        IAfterSalesOrdersRepository afterSalesOrdersRepository,
        IEquityCardDistributionUserRelationshipRepository relationshipRepository,
        IDataFilter dataFilter,
        Shop.Order.IShopOrdersAdminAppService shopOrdersAdminAppService)
    {
        _logger = logger;
        _sitesRepository = sitesRepository;
        _channelsRepository = channelsRepository;
        _storesRepository = storesRepository;
        _storeUsersRepository = storeUsersRepository;
        _storeOrdersRepository = storeOrdersRepository;
        _ordersRepository = ordersRepository;
        _orderGoodsRepository = orderGoodsRepository;
        _orderAddressesRepository = orderAddressesRepository;
        _usersRepository = usersRepository;
        _goodsRepository = goodsRepository;
        _supplierRepository = supplierRepository;
        _totalOrdersRepository = totalOrdersRepository;
        _orderLogisticsRepository = orderLogisticsRepository;
        _marketingRepository = marketingRepository;
        _afterSalesOrdersRepository = afterSalesOrdersRepository;
        _relationshipRepository = relationshipRepository;
        _dataFilter = dataFilter;
        _shopOrdersAdminAppService = shopOrdersAdminAppService;
    }

    /// <summary>
    /// Returns one page of the store's orders, newest first, with the total count of matching
    /// orders before paging. When nothing matches, the result has a count of 0 and an empty list,
    /// and the goods, after-sales and logistics data are never loaded.
    /// </summary>
    public async Task<PagedResultDto<Shop.Order.Dto.Admin.OrdersPageResponseDto>> GetOrdersPageAsync(Shop.Order.Dto.Admin.OrdersPageRequestDto input)
    {
        // The caller's store comes from the first StoreUsers row for the current user id. No
        // ordering is applied, so a user linked to several stores gets whichever row the database
        // returns first. GetId needs a signed-in user.
        var storeUser = (await _storeUsersRepository.GetQueryableAsync().ConfigureAwait(false)).FirstOrDefault(x => x.UserId == CurrentUser.GetId());
        if (storeUser == null)
        {
            throw new UserNotInTheStoreErrorException(nameof(storeUser));
        }

        // In ABP, GetAsync throws when no row matches. A store whose site or channel row cannot be
        // found therefore fails here, before any orders are queried.
        var store = await _storesRepository.GetAsync(x => x.Id == storeUser.StoreId).ConfigureAwait(false);
        var site = await _sitesRepository.GetAsync(x => x.Id == store.SiteId).ConfigureAwait(false);
        var channel = await _channelsRepository.GetAsync(x => x.Id == store.ChannelId).ConfigureAwait(false);
        // Holds the site's attribution mode, 1 or 2. It stays at -1 when the site uses neither
        // mode, and only in that case do the request's cashier and referee filters apply further
        // down.
        var type = -1;

        // All queries, including LongCount, paging and the ToList calls on goods, run inside this
        // block, so the disabled tenant filter covers them. Running them after the block ends
        // would bring the tenant filter back.
        using (_dataFilter.Disable<IMultiTenant>())
        {
            var queryTotalOrders = await _totalOrdersRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryOrderGoods = await _orderGoodsRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryOrderAddresses = await _orderAddressesRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryUsers = await _usersRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryGoods = await _goodsRepository.GetQueryableAsync().ConfigureAwait(false);
            var querySupplier = await _supplierRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryMarketing = await _marketingRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryEquityCardDistributionUserRelationship = await _relationshipRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryStoreOrders = await _storeOrdersRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryShopOrders = await _ordersRepository.GetQueryableAsync().ConfigureAwait(false);

            // Every join is a left join. Each row keeps its shop order even when the address,
            // user, total order, relationship or store order is missing, and a missing match comes
            // through as null. A join with more than one match produces one row per match for the
            // same order. Store orders are matched on the order's TotalOrderId.
            var queryJoin = from order in queryShopOrders
                            join orderAddresses in queryOrderAddresses
                                on order.Id equals orderAddresses.OrderId into allOrderAddresses
                            from orderAddress in allOrderAddresses.DefaultIfEmpty()
                            join user in queryUsers
                                on order.UserId equals user.Id into allUsers
                            from allUser in allUsers.DefaultIfEmpty()
                            join totalOrder in queryTotalOrders
                                on order.TotalOrderId equals totalOrder.Id into alTotalOrders
                            from alTotalOrder in alTotalOrders.DefaultIfEmpty()
                            join relationship in queryEquityCardDistributionUserRelationship
                                on order.Id equals relationship.OrderId into allRelationships
                            from allRelationship in allRelationships.DefaultIfEmpty()
                            join storeOrder in queryStoreOrders
                                on order.TotalOrderId equals storeOrder.OrderId into allStoreOrders
                            from allStoreOrder in allStoreOrders.DefaultIfEmpty()
                            select new
                            {
                                OrdersDb = order,
                                OrderAddressesDb = orderAddress,
                                UsersDb = allUser,
                                totalOrder = alTotalOrder,
                                relationship = allRelationship,
                                storeOrder = allStoreOrder
                            };

            // Keeps only rows whose store order belongs to the caller's store. A row with no
            // matching store order has no StoreId to compare, so it cannot pass this filter.
            queryJoin = queryJoin.Where(x => x.storeOrder.StoreId == storeUser.StoreId);

            // A null or empty status list adds no filter. Otherwise the order's status must be one
            // of the listed values, compared as strings.
            if (input.OrderStatus != null && input.OrderStatus.Count > 0)
            {
                queryJoin = queryJoin.Where(x => input.OrderStatus.Contains(x.OrdersDb.OrderStatus));
            }

            // Applies only to B2B2C channels. With no SupplierId, the caller sees only store
            // orders where they are the cashier. With a SupplierId, the caller sees that
            // supplier's orders, whoever the cashier is. Other channel types add neither filter.
            if (channel.Type == (int)ChannelType.B2B2C && input.SupplierId == null)
            {
                queryJoin = queryJoin.Where(x => x.storeOrder.CashierUserId == CurrentUser.GetId());
            }
            else if (channel.Type == (int)ChannelType.B2B2C && input.SupplierId != null)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.SupplierId == input.SupplierId);
            }

            // These filters stack on top of the channel filter above. With TraineeType Referee, a
            // B2B2C call without a supplier therefore needs the caller to be both the cashier and
            // the referee.
            if (input.TraineeType == (int)TraineeType.Referee)
            {
                queryJoin = queryJoin.Where(x => x.storeOrder.RefereeInviterUserId == CurrentUser.GetId());
            }
            else if (input.TraineeType == (int)TraineeType.Cashier)
            {
                queryJoin = queryJoin.Where(x => x.storeOrder.CashierUserId == CurrentUser.GetId());
            }

            // The store order type is stored as the enum member's name. Any request value that
            // matches neither ShopOrder nor MarketingOrder leaves the type unfiltered.
            if (input.StoreOrderType == StoreOrderType.ShopOrder.ToString())
            {
                queryJoin = queryJoin.Where(x => x.storeOrder.StoreOrderType == StoreOrderType.ShopOrder.ToString());
            }
            else if (input.StoreOrderType == StoreOrderType.MarketingOrder.ToString())
            {
                queryJoin = queryJoin.Where(x => x.storeOrder.StoreOrderType == StoreOrderType.MarketingOrder.ToString());
            }

            // A Type of -1 skips this filter. Any other value must equal the order's
            // IsPlatformOrder, which is the same field returned later as OrderType.
            if (input.Type != -1)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.IsPlatformOrder == input.Type);
            }

            // Both time bounds are inclusive and can be used alone. Giving only StartTime returns
            // every order created at or after it.
            if (input.StartTime != null)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.CreationTime >= input.StartTime);
            }
            if (input.EndTime != null)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.CreationTime <= input.EndTime);
            }
            if (!string.IsNullOrWhiteSpace(input.MobileNumberOrNickName))
            {
                // Mobile number and nickname are read as named properties on the user entity. The
                // mobile number must match exactly, while the nickname is trimmed on both sides
                // first, so " Ann " matches "Ann".
                queryJoin = queryJoin.Where(x => EF.Property<string>(x.UsersDb, "MobileNumber") == input.MobileNumberOrNickName || EF.Property<string>(x.UsersDb, "NickName").Trim() == input.MobileNumberOrNickName.Trim());
            }
            // Only a request with Skip 0 and Take 10 is widened, to 500 rows. A first page asked
            // for with size 10 returns up to 500 orders, while Skip 0 with Take 20, or Skip 10
            // with Take 10, is used as given.
            if (input.Skip.GetValueOrDefault() == 0 && input.Take.GetValueOrDefault() == 10)
            {
                input.Take = 500;
            }
            // For ToBeDistributed, an order must pass all three conditions: status Paid, IfSendOut
            // false and refund status Normal.
            if (input.OrderType == OrderTypes.ToBeDistributed)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.OrderStatus == OrderStatus.Paid.ToString() && x.OrdersDb.IfSendOut == false && x.OrdersDb.RefundStatus == RefundStatus.Normal.ToString());
            }
            if (input.OrderType == OrderTypes.NoPay)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.OrderStatus == OrderStatus.WaitPay.ToString());
            }
            // The after-sales codes 10, 20, 30 and 40 each add their own status filter. A code
            // other than these four adds none.
            if (input.AfterSaleType == 10)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.OrderStatus == OrderStatus.Refund.ToString() && x.OrdersDb.RefundStatus == RefundStatus.Refunded.ToString());
            }
            if (input.AfterSaleType == 20)
            {
                // Code 20 is an OR of six conditions. An order in Paid status matches whatever its
                // refund status is, and so does any order in one of the five listed refund states,
                // whatever its order status.
                queryJoin = queryJoin.Where(x => x.OrdersDb.OrderStatus == OrderStatus.Paid.ToString() || x.OrdersDb.RefundStatus == RefundStatus.Refunded.ToString() || x.OrdersDb.RefundStatus == RefundStatus.Apply.ToString() || x.OrdersDb.RefundStatus == RefundStatus.Pass.ToString() || x.OrdersDb.RefundStatus == RefundStatus.SoldRefunded.ToString() || x.OrdersDb.RefundStatus == RefundStatus.PartRefunded.ToString());
            }
            if (input.AfterSaleType == 30)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.RefundStatus == RefundStatus.Reject.ToString() || x.OrdersDb.RefundStatus == RefundStatus.HaveALotOfReturnRefused.ToString());
            }
            if (input.AfterSaleType == 40)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.RefundStatus == RefundStatus.Cancel.ToString());
            }
            if (input.IsOrderAfterSales == true)
            {
                queryJoin = queryJoin.Where(x => x.OrdersDb.IfApply == true);
            }

            // The site's attribution mode restricts results to the caller's own orders. Mode 1
            // uses the order's CashierUserId and mode 2 uses its RefereeInviterUserId, both read
            // from the shop order rather than the store order. Setting type here turns off the
            // request-driven cashier and referee filters below.
            if (site != null && site.WholesalerAttributionType == 1)
            {
                type = 1;
                queryJoin = queryJoin.Where(x => x.OrdersDb.CashierUserId == CurrentUser.GetId());
            }
            else if (site != null && site.WholesalerAttributionType == 2)
            {
                type = 2;
                queryJoin = queryJoin.Where(x => x.OrdersDb.RefereeInviterUserId == CurrentUser.GetId());
            }

            if (!string.IsNullOrWhiteSpace(input.OrderSource))
            {
                // int.Parse throws FormatException for any non-numeric text. A value such as "abc"
                // therefore fails the whole request rather than being ignored.
                var orderSource = int.Parse(input.OrderSource);

                // The Online source is matched against a stored value of 0, whatever number the
                // enum gives it. Every other source is compared directly, so "3" keeps only store
                // orders whose OrderSource is 3.
                if (orderSource == (int)OrderSource.Online)
                {
                    queryJoin = queryJoin.Where(x => x.storeOrder.OrderSource == 0);
                }
                else
                {
                    queryJoin = queryJoin.Where(x => x.storeOrder.OrderSource == orderSource);
                }
            }

            // Runs only when the site set no attribution mode. Each non-empty id in the request
            // adds a filter on the store order's cashier or referee, compared against
            // CurrentUser.Id.
            if (type == -1)
            {
                if (input.CashierUserId != Guid.Empty)
                {
                    queryJoin = queryJoin.Where(x => x.storeOrder.CashierUserId == CurrentUser.Id);
                }
                if (input.RefereeInviterUserId != Guid.Empty)
                {
                    queryJoin = queryJoin.Where(x => x.storeOrder.RefereeInviterUserId == CurrentUser.Id);
                }
            }

            var list = new List<Shop.Order.Dto.Admin.OrdersPageResponseDto>();
            // The count is taken on the fully filtered query before paging, so it reports all
            // matching rows, not just this page.
            var count = queryJoin.LongCount();
            if (count > 0)
            {
                // Sorting newest first happens before Skip and Take, which keeps pages stable as
                // long as creation times differ.
                var data = queryJoin.OrderByDescending(x => x.OrdersDb.CreationTime).Row(input.Skip, input.Take);
                foreach (var item in data)
                {
                    // The address and user are looked up again by id as separate queries for each
                    // row on the page, taking the first match.
                    var orderAddresses = queryOrderAddresses.Where(x => x.OrderId == item.OrdersDb.Id).FirstOrDefault();
                    var user = queryUsers.Where(x => x.Id == item.OrdersDb.UserId).FirstOrDefault();
                    var ordersPageResponse = new Shop.Order.Dto.Admin.OrdersPageResponseDto();

                    ordersPageResponse.Address.ConsigneeMobilePhone = orderAddresses?.ConsigneeMobilePhone;
                    ordersPageResponse.Address.ConsigneeName = orderAddresses?.ConsigneeName;
                    ordersPageResponse.Address.ProvinceCityCounty = orderAddresses?.ConsigneeRegion;
                    ordersPageResponse.Address.ConsigneeRegionName = orderAddresses?.ConsigneeRegionName;
                    ordersPageResponse.Address.DetailAddress = orderAddresses?.ConsigneeDetail;
                    ordersPageResponse.UserId = user?.Id;
                    ordersPageResponse.UserName = user?.Name;
                    ordersPageResponse.UserSurname = user?.Surname;
                    // NickName, MobileNumber and Avatar are extra properties on the user entity
                    // and are read by name. A missing user leaves all of them null.
                    ordersPageResponse.NickName = user?.GetProperty<string>("NickName");
                    ordersPageResponse.MobileNumber = user?.GetProperty<string>("MobileNumber");
                    ordersPageResponse.Avatar = user?.GetProperty<string>("Avatar");
                    ordersPageResponse.CreationTime = item.OrdersDb.CreationTime;
                    ordersPageResponse.ExpectedAmount = item.OrdersDb.ExpectedAmount;
                    ordersPageResponse.ExpectedIntegral = item.OrdersDb.ExpectedIntegral;
                    ordersPageResponse.OrderId = item.OrdersDb.Id;
                    ordersPageResponse.OrderCode = item.OrdersDb.OrderCode;
                    ordersPageResponse.OrderStatus = item.OrdersDb.OrderStatus;
                    ordersPageResponse.RefundStatus = item.OrdersDb.RefundStatus;
                    ordersPageResponse.UpdateTime = item.OrdersDb.LastModificationTime;
                    ordersPageResponse.CreationTime = item.OrdersDb.CreationTime;
                    ordersPageResponse.PaymentTime = item.OrdersDb.PaymentTime;
                    ordersPageResponse.DeliveryTime = item.OrdersDb.DeliveryTime;
                    ordersPageResponse.CancelTime = item.OrdersDb.CancelTime;
                    ordersPageResponse.RefundTime = item.OrdersDb.RefundTime;
                    ordersPageResponse.ExpressNo = item.OrdersDb.ExpressNo;
                    ordersPageResponse.ExpressState = item.OrdersDb.ExpressState;
                    ordersPageResponse.ExpressCompany = item.OrdersDb.ExpressCompany;
                    ordersPageResponse.RefundPrice = item.OrdersDb.RefundPrice;
                    ordersPageResponse.RefundReason = item.OrdersDb.RefundReason;
                    ordersPageResponse.RefundRemarks = item.OrdersDb.RefundRemarks;
                    // OrderType carries IsPlatformOrder, the same field the request's Type filter
                    // compares against.
                    ordersPageResponse.OrderType = item.OrdersDb.IsPlatformOrder;
                    ordersPageResponse.IsDeleted = item.OrdersDb.IsDeleted;

                    ordersPageResponse.Remark = item.OrdersDb.Remark;
                    ordersPageResponse.ActuallyAmount = item.OrdersDb.ActuallyAmount;
                    ordersPageResponse.OrderAmount = item.OrdersDb.OrderAmount;
                    ordersPageResponse.FreightAmount = item.OrdersDb.FreightAmount;

                    // The referral relationship can name up to three users: the pre-sale user, the
                    // ordering user and the rebate user. Each is filled only when its id is set; a
                    // user that no longer exists leaves its fields null.
                    if (item.relationship != null)
                    {
                        if (item.relationship.BeforeSaleUserId != null)
                        {
                            var user1 = queryUsers.Where(x => x.Id == item.relationship.BeforeSaleUserId).FirstOrDefault();
                            ordersPageResponse.BeforeSaleUser.UserName = user1?.Name;
                            ordersPageResponse.BeforeSaleUser.MobileNumber = user1?.GetProperty<string>("MobileNumber");
                            ordersPageResponse.BeforeSaleUser.NickName = user1?.GetProperty<string>("NickName");
                            ordersPageResponse.BeforeSaleUser.Avatar = user1?.GetProperty<string>("Avatar");
                            ordersPageResponse.BeforeSaleUser.RefereeInviterUserNumber = user1?.GetProperty<string>("RefereeInviterUserNumber");
                        }

                        if (item.relationship.OrderUserId != null)
                        {
                            var user2 = queryUsers.Where(x => x.Id == item.relationship.OrderUserId).FirstOrDefault();
                            ordersPageResponse.OrderUser.UserName = user2?.Name;
                            ordersPageResponse.OrderUser.MobileNumber = user2?.GetProperty<string>("MobileNumber");
                            ordersPageResponse.OrderUser.NickName = user2?.GetProperty<string>("NickName");
                            ordersPageResponse.OrderUser.Avatar = user2?.GetProperty<string>("Avatar");
                            ordersPageResponse.OrderUser.RefereeInviterUserNumber = user2?.GetProperty<string>("RefereeInviterUserNumber");
                        }

                        if (item.relationship.RebateUserId != null)
                        {
                            var user3 = queryUsers.Where(x => x.Id == item.relationship.RebateUserId).FirstOrDefault();
                            ordersPageResponse.RebateUser.UserName = user3?.Name;
                            ordersPageResponse.RebateUser.MobileNumber = user3?.GetProperty<string>("MobileNumber");
                            ordersPageResponse.RebateUser.NickName = user3?.GetProperty<string>("NickName");
                            ordersPageResponse.RebateUser.Avatar = user3?.GetProperty<string>("Avatar");
                            ordersPageResponse.RebateUser.RefereeInviterUserNumber = user3?.GetProperty<string>("RefereeInviterUserNumber");
                        }
                    }

                    list.Add(ordersPageResponse);
                }

                // Only the orders on this page are used to load goods, after-sales and logistics
                // data, which keeps those queries bounded by the page size.
                var orderIds = list.Select(x => x.OrderId).ToList();

                // Goods, supplier and marketing are all left joins. A line item whose goods row is
                // missing still appears, with a null supplier. A line item without marketing has
                // null Marketings. The supplier is reached through the goods row's SupplierId.
                var queryGoodsList = from orderGoods in queryOrderGoods
                                     join goods in queryGoods
                                        on orderGoods.GoodsId equals goods.Id into allGoods
                                     from allGood in allGoods.DefaultIfEmpty()
                                     join supplier in querySupplier
                                       on allGood.SupplierId equals supplier.Id into allSuppliers from allSupplier in allSuppliers.DefaultIfEmpty()
                                     join marketing in queryMarketing
                                      on orderGoods.MarketingId equals marketing.Id into allMarketings from allMarketing in allMarketings.DefaultIfEmpty()
                                     where orderIds.Contains(orderGoods.OrderId)
                                     select new
                                     {
                                         Goods = orderGoods,
                                         Supplier = allSupplier,
                                         Marketings = allMarketing
                                     };
                // Distinct removes rows that are identical in all three parts. ToList runs the
                // query while the tenant filter is still off.
                var goodsList = queryGoodsList.Distinct().ToList();

                // Both lists are fetched once for the whole page and then matched to orders in
                // memory below.
                var shopAfterSalesOrderList = await _afterSalesOrdersRepository.GetListAsync(x => orderIds.Contains(x.OrderId)).ConfigureAwait(false);
                var orderLogisticsList = await _orderLogisticsRepository.GetListAsync(x => orderIds.Contains(x.OrderId)).ConfigureAwait(false);

                list.ForEach(x =>
                {
                    // HasLogistics is set only when at least one logistics row exists for the
                    // order. Otherwise it keeps whatever value the new DTO has.
                    if (orderLogisticsList.Any())
                    {
                        if (orderLogisticsList.Where(o => o.OrderId == x.OrderId).Any())
                        {
                            x.HasLogistics = true;
                        }
                    }

                    // An order with no goods rows keeps ShopOrderGoodsDtos and SupplierName unset.
                    // For an order with lines from two suppliers, SupplierName takes whichever row
                    // comes first in the list.
                    var orderGoodsList = goodsList.Where(s => s.Goods.OrderId == x.OrderId).ToList();
                    if (orderGoodsList.Count > 0)
                    {
                        x.SupplierName = orderGoodsList[0].Supplier?.Name;
                        var shopOrderGoodsDtos = new List<Shop.Order.Dto.Admin.ShopOrderGoodsDto>();
                        foreach (var itemGoods in orderGoodsList)
                        {
                            // Each order-goods entity is mapped to its DTO through ObjectMapper,
                            // and marketing info is mapped only when a marketing row was joined.
                            var goods = ObjectMapper.Map<Shop.Order.OrderGoods, Shop.Order.Dto.Admin.ShopOrderGoodsDto>(itemGoods.Goods);
                            if (itemGoods.Marketings != null)
                            {
                                goods.MarketingInfo =
                                     ObjectMapper.Map<Shop.Marketing.Marketing, Shop.Order.Dto.Admin.MarketingInfoDto>(itemGoods.Marketings);
                            }

                            // Only the first after-sales record for this order and goods line is
                            // attached. Any further records for the same line are not shown.
                            var afterSalesOrder = shopAfterSalesOrderList.FirstOrDefault(a => a.OrderId == x.OrderId && a.ShopOrderGoodsId == itemGoods.Goods.Id);
                            if (afterSalesOrder != null)
                            {
                                goods.AfterSalesOrderInfo =
                                     ObjectMapper.Map<Shop.Order.AfterSalesOrders, Shop.Order.Dto.Admin.AfterSalesOrderInfo>(afterSalesOrder);
                            }

                            shopOrderGoodsDtos.Add(goods);
                        }
                        x.ShopOrderGoodsDtos = shopOrderGoodsDtos;
                    }
                });
            }

            // Returns the total before paging next to the page of DTOs. Callers use the count to
            // work out how many pages there are.
            return new PagedResultDto<Shop.Order.Dto.Admin.OrdersPageResponseDto>(count, list);
        }
    }

    /// <summary>
    /// 订单状态修改
    /// </summary>
    [UnitOfWork]
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto> UpdateOrderStatusAsync(Guid id, QuaviNia.XTime.Shop.Order.Dto.Admin.UpdateOrderStatusRequestDto input)
    {
        var response = new Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto() { };
        // The order is looked up with the tenant filter in force, since nothing here disables it.
        // A missing order throws DataNotExistsErrorException before any store check.
        var order = await _ordersRepository.FindAsync(x => x.Id == id).ConfigureAwait(false);
        if (order is null)
        {
            throw new DataNotExistsErrorException(nameof(order));
        }

        // Finding the store order through TotalOrderId ties the shop order to a store. An order
        // with no store order row is rejected as missing.
        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
        if (storeOrder is null)
        {
            throw new DataNotExistsErrorException(nameof(storeOrder));
        }
            
            // The caller must be linked to the store that owns the order. In this method, a caller
            // outside that store gets DataNotExistsErrorException, where the other methods in this
            // class throw UserNotInTheStoreErrorException.
            var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
        if (storeUser is null)
        {
            throw new DataNotExistsErrorException(nameof(storeUser));
        }

        // The status change itself happens in the admin service. Because of the UnitOfWork
        // attribute, it runs inside the unit of work opened for this method.
        response = await _shopOrdersAdminAppService.UpdateOrderStatusAsync(id, input).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// 修改订单备注
    /// </summary>
    /// <param name="id">订单Id</param>
    [UnitOfWork]
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto> UpdateOrderRemarkAsync(Guid id, QuaviNia.XTime.Shop.Order.Dto.Admin.UpdateOrderRemarkRequestDto input)
    {
        var response = new Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto() { };
        // Uses the same three checks as the status update: the order, its store order through
        // TotalOrderId, and the caller's membership in that store.
        var order = await _ordersRepository.FindAsync(x => x.Id == id).ConfigureAwait(false);
        if (order is null)
        {
            throw new DataNotExistsErrorException(nameof(order));
        }

        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
        if (storeOrder is null)
        {
            throw new DataNotExistsErrorException(nameof(storeOrder));
        }
            
            // A caller who is not linked to the order's store gets
            // UserNotInTheStoreErrorException, and the remark is left unchanged.
            var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser is null)
        {
            throw new UserNotInTheStoreErrorException(nameof(storeUser));
        }
        // Only after the store check passes is the new remark handed to the admin service, which
        // returns the updated order result.
        response = await _shopOrdersAdminAppService.UpdateOrderRemarkAsync(id, input).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// 修改订单价格
    /// </summary>
    /// <param name="id">订单ID</param>
    [UnitOfWork]
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto> UpdateOrderPriceAsync(Guid id, QuaviNia.XTime.Shop.Order.Dto.Admin.UpdateOrderPriceRequestDto input)
    {
        var response = new Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto() { };
        // Runs the order, store-order and membership checks before any price change is passed on.
        var order = await _ordersRepository.FindAsync(x => x.Id == id).ConfigureAwait(false);
        if (order is null)
        {
            throw new DataNotExistsErrorException(nameof(order));
        }

        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
        if (storeOrder is null)
        {
            throw new DataNotExistsErrorException(nameof(storeOrder));
        }
            
            // A price change is rejected with UserNotInTheStoreErrorException unless the caller
            // belongs to the store behind the order's total order.
            var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser is null)
        {
            throw new UserNotInTheStoreErrorException(nameof(storeUser));
        }

        // The admin service performs the price update and builds the response returned to the
        // caller.
        response = await _shopOrdersAdminAppService.UpdateOrderPriceAsync(id, input).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// 修改订单地址信息
    /// </summary>
    /// <param name="id">订单ID</param>
    /// <param name="input">收货地址数据模型</param>
    [UnitOfWork]
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto> UpdateOrderAddressAsync(Guid id, QuaviNia.XTime.Shop.Order.Dto.Admin.UpdateOrderAddressRequestDto input)
    {
        var response = new Shop.Order.Dto.Admin.OrderCreateUpdateResponseDto() { };
        // The address change goes through the same ownership checks as the other updates before
        // anything is written.
        var order = await _ordersRepository.FindAsync(x => x.Id == id).ConfigureAwait(false);
        if (order is null)
        {
            throw new DataNotExistsErrorException(nameof(order));
        }

        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
        if (storeOrder is null)
        {
            throw new DataNotExistsErrorException(nameof(storeOrder));
        }
            
            // Membership is checked against the store of the order's store order, not against
            // whichever store the caller might otherwise be linked to.
            var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser is null)
        {
            throw new UserNotInTheStoreErrorException(nameof(storeUser));
        }

        // The new consignee data is passed on unchanged to the admin service, which applies it.
        response = await _shopOrdersAdminAppService.UpdateOrderAddressAsync(id, input).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// 获取订单详情
    /// </summary>
    /// <param name="id">订单Id</param>
    public async Task<QuaviNia.XTime.Shop.Order.Dto.Admin.OrdersDto> GetOrderAsync(Guid id)
    {
        var response = new Shop.Order.Dto.Admin.OrdersDto() { };
        // This read-only detail lookup has no UnitOfWork attribute but still runs the full
        // ownership check, so a caller cannot read an order from another store.
        var order = await _ordersRepository.FindAsync(x => x.Id == id).ConfigureAwait(false);
        if (order is null)
        {
            throw new DataNotExistsErrorException(nameof(order));
        }

        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
        if (storeOrder is null)
        {
            throw new DataNotExistsErrorException(nameof(storeOrder));
        }
            
            // A caller outside the owning store gets UserNotInTheStoreErrorException instead of
            // the order details.
            var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser is null)
        {
            throw new UserNotInTheStoreErrorException(nameof(storeUser));
        }
            // The detail DTO is built entirely by the admin service. The empty DTO created above
            // is replaced by its result.
            response = await _shopOrdersAdminAppService.GetOrderAsync(id).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// 关闭订单
    /// </summary>
    /// <param name="id">订单ID</param>
    [UnitOfWork]
    public async Task<string> CloseOrderAsync(Guid id)
    {
        var response = string.Empty;
        // Closing an order requires the same chain as the other methods: the order exists, it has
        // a store order, and the caller belongs to that store.
        var order = await _ordersRepository.FindAsync(x => x.Id == id).ConfigureAwait(false);
        if (order is null)
        {
            throw new DataNotExistsErrorException(nameof(order));
        }

        var storeOrder = await _storeOrdersRepository.FindAsync(x => x.OrderId == order.TotalOrderId).ConfigureAwait(false);
        if (storeOrder is null)
        {
            throw new DataNotExistsErrorException(nameof(storeOrder));
        }
            
            // If the membership check fails, UserNotInTheStoreErrorException is thrown and the
            // admin close is never called.
            var storeUser = await _storeUsersRepository.FindAsync(x => x.StoreId == storeOrder.StoreId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser is null)
        {
            throw new UserNotInTheStoreErrorException(nameof(storeUser));
        }

        // Returns whatever string the admin service produces when closing. The empty-string
        // starting value is replaced by that result.
        response = await _shopOrdersAdminAppService.CloseOrderAsync(id).ConfigureAwait(false);

        return response;
    }
}
