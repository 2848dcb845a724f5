/*
 * Tests for store order management and after-sales, run over HTTP against a shared host. Each test
 * builds its own data through SeedStoreAsync (a reviewed store with a payment channel row) and
 * SeedOrderAsync (a customer, an order, one line and a consignee address linked to that store). It
 * then calls the endpoints as the store's staff, the buying customer, an unrelated caller or an
 * anonymous caller, using whichever client the step needs. Order state moves in a fixed order, so
 * the after-sales tests first create a request as the buyer, then have staff approve it, and only
 * then post the refund notice. Store, staff, order and customer ids are fresh GUIDs in every test,
 * so data left behind by other tests in the shared fixture does not match a test's store.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Dto.Admin;
using QuaviNia.XTime.Shop.Shop.Dto.ShopAfterSalesOrder;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.App.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Store orders and after-sales over HTTP: the store's staff, the buying customer, the provider's refund notice.</summary>
public class StoreOrdersTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// Route prefix for the store-staff order endpoints. The order id and an action name are
    /// appended to it, as in "{OrdersApi}/{id}/order-status".
    /// </summary>
    private const string OrdersApi = "/api/app/store-orders-store";
    /// <summary>
    /// Route prefix for the customer's after-sales endpoints and the payment refund callback. Staff
    /// review of a request goes through a separate "-admin" route.
    /// </summary>
    private const string AfterSalesApi = "/api/app/store-after-sales-orders";

    /// <summary>
    /// The seeded store's id and the user id of its staff member, whose client is used for all
    /// store-side calls.
    /// </summary>
    private record Seeded(Guid StoreId, Guid StaffId);

    /// <summary>
    /// Ids for a seeded order, its single goods line and the customer who placed it. The line id is
    /// what after-sales requests target.
    /// </summary>
    private record SeededOrder(Guid OrderId, Guid LineId, Guid CustomerId);

    /// <summary>A store applied for on a seeded site's channel and passed, through the jobs, with a BaoFu payment channel.</summary>
    private async Task<Seeded> SeedStoreAsync()
    {
        // The staff id also names the site and channel. Its first six hex digits are used, so an
        // id starting "3f2a9c10" gives "site3f2a9c" and "ch3f2a9c", which keeps the names distinct
        // across tests.
        var staff = Guid.NewGuid();
        var channel = Guid.NewGuid();
        await host.InScopeAsync(async sp =>
        {
            var site = await sp.GetRequiredService<ISitesRepository>().InsertAsync(new Sites(Guid.NewGuid(), "site" + staff.ToString("N")[..6]), true);
            await sp.GetRequiredService<IChannelsRepository>().InsertAsync(new Channels(channel, "ch" + staff.ToString("N")[..6]) { SiteId = site.Id }, true);
        });
        // The staff member applies for a store on the new channel. The store id comes from the
        // "id" property of the JSON answer.
        var applied = await host.Client(staff).PostAsJsonAsync("/api/app/stores-store", new { channelId = channel, code = "S", name = "Store" });
        var seeded = new Seeded((await ReadAsync<System.Text.Json.JsonElement>(applied)).GetProperty("id").GetGuid(), staff);
        // A second user reviews the staff member into the store with status 1. Without this step
        // the staff client cannot act for the store in the order tests.
        Assert.Equal(HttpStatusCode.OK, (await host.Client(Guid.NewGuid()).PostAsJsonAsync($"/api/app/store-users-admin/{staff}/review", new { storeId = seeded.StoreId, status = 1 })).StatusCode);
        // The payment channel is inserted straight into the repository. A refund approved later
        // records this channel's id, which the callback test reads back as PaymentChannelsId.
        await host.InScopeAsync(sp => sp.GetRequiredService<IStorePaymentChannelsRepository>().InsertAsync(
            new PaymentChannels(Guid.NewGuid(), seeded.StoreId, Guid.Empty, Guid.Empty, "BaoFu", "BaoFuPay", null, null, "{\"CerFileName\":\"bf.cer\"}", Enum.Store.PaymentChannelStatus.Effective, null), true));
        return seeded;
    }

    /// <summary>An order of a new customer at the store: one line of 2 x 15, with a consignee.</summary>
    private async Task<SeededOrder> SeedOrderAsync(Seeded store, OrderStatus status, string nickName = "Mia")
    {
        // The order, the line and the customer get fresh ids, so two orders in the same store
        // never share a customer.
        var order = new SeededOrder(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        await host.InScopeAsync(async sp =>
        {
            // The user name is "u" plus the first 8 hex digits of the customer id. The nickname is
            // set both as Name and as the NickName extra property, and the orders page is searched
            // and asserted by that nickname.
            var user = new IdentityUser(order.CustomerId, "u" + order.CustomerId.ToString("N")[..8], "u@x.io") { Name = nickName };
            // The mobile number is "139" plus 8 hex digits of the id, for example "1393f2a9c10",
            // so it is unique per customer.
            user.SetProperty("NickName", nickName).SetProperty("MobileNumber", "139" + order.CustomerId.ToString("N")[..8]);
            await sp.GetRequiredService<QuaviNia.XTime.Store.User.IUsersRepository>().InsertAsync(user, true);
            var totalOrderId = Guid.NewGuid();
            await sp.GetRequiredService<ITotalOrdersRepository>().InsertAsync(new TotalOrders(totalOrderId, order.CustomerId), true);
            // The order number is "NO-" plus the nickname. The two trailing amounts, 30 and 5, add
            // up to the ExpectedAmount of 35 that GetOrderGivesTheOrderWithItsLines asserts.
            await sp.GetRequiredService<IOrdersRepository>().InsertAsync(new Orders(order.OrderId, null, order.CustomerId, totalOrderId, "NO-" + nickName, status, 30, 5), true);
            // A single line of 2 at 15, which totals 30. That is also the default after-sales
            // RefundAmount, and the refund apply row is later asserted to hold 30.
            await sp.GetRequiredService<IOrderGoodsRepository>().InsertAsync(new OrderGoods(order.LineId, order.OrderId, Guid.NewGuid(), Guid.NewGuid(), null, "Tea", "100g", 15, 2, status), true);
            await sp.GetRequiredService<IOrderAddressesRepository>().InsertAsync(new OrderAddresses(Guid.NewGuid(), order.OrderId) { ConsigneeName = nickName, ConsigneeDetail = "1 Lane" }, true);
            // This row ties the seeded total order to the store and its staff member. It is the
            // only link the seed creates between the order and the store.
            await sp.GetRequiredService<IStoreOrdersRepository>().InsertAsync(new StoreOrders(Guid.NewGuid(), totalOrderId, store.StoreId, store.StaffId, null, "ShopOrder", 0), true);
        });
        return order;
    }

    /// <summary>
    /// The status is asserted before the body is read, so a refused call fails with its status code
    /// rather than a deserialization error.
    /// </summary>
    private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<T>();
    }

    /// <summary>
    /// Reads one order as the store's staff. Several tests use it after a write to check what was
    /// stored.
    /// </summary>
    private Task<OrdersDto> GetOrderAsync(Seeded store, Guid orderId) => host.Client(store.StaffId).GetFromJsonAsync<OrdersDto>($"{OrdersApi}/{orderId}/order");

    /// <summary>
    /// Files an after-sales request as the buyer against the order's single line and returns the
    /// new request's id. The default amount of 30 is the full line total.
    /// </summary>
    private async Task<Guid> CreateAfterSaleAsync(SeededOrder order, decimal amount = 30)
    {
        var input = new CreateStoreAfterSalesOrderRequestDto { OrderId = order.OrderId, ShopOrderGoodsId = order.LineId, RefundAmount = amount, Reason = "Broken" };
        var response = await host.Client(order.CustomerId).PostAsJsonAsync($"{AfterSalesApi}/store-create-after-sales-order", input);
        return (await ReadAsync<CreateShopAfterSalesOrderResponseDto>(response)).AfterSalesOrderId;
    }

    /// <summary>
    /// Three orders are seeded: a paid and an unpaid order in one store, and a paid order in a
    /// second store. Only the first store's two orders are expected on its staff's page.
    /// </summary>
    [Fact]
    public async Task OrdersPageListsTheStoresOrdersWithTheirUsersLinesAndAfterSales()
    {
        var store = await SeedStoreAsync();
        var paid = await SeedOrderAsync(store, OrderStatus.Paid, "Mia");
        await SeedOrderAsync(store, OrderStatus.WaitPay, "Leo");
        await SeedOrderAsync(await SeedStoreAsync(), OrderStatus.Paid, "Other");
        await CreateAfterSaleAsync(paid);
        // The relationship row references the paid order and its customer. The page must still
        // load and still show Mia's OrderUser.
        await host.InScopeAsync(sp => sp.GetRequiredService<Company.UserCenter.IEquityCardDistributionUserRelationshipRepository>().InsertAsync(
            new Company.UserCenter.EquityCardDistributionUserRelationship(Guid.NewGuid(), paid.OrderId, Guid.NewGuid(), paid.CustomerId, null), true)); // the pre-sale user is gone
        var client = host.Client(store.StaffId);
        var page = await client.GetFromJsonAsync<PagedResultDto<OrdersPageResponseDto>>($"{OrdersApi}/orders-page");
        // The nicknames are sorted before comparison, so the assertion holds whatever order the
        // page returns. "Other" belongs to the second store and must be absent.
        Assert.Equal(new[] { "Leo", "Mia" }, page.Items.Select(x => x.NickName).OrderBy(x => x));
        var mia = page.Items.Single(x => x.NickName == "Mia");
        Assert.Equal("Mia", mia.Address.ConsigneeName);
        // The after-sales request filed above appears on Mia's only line with its full 30 refund
        // amount.
        Assert.Equal(30, Assert.Single(mia.ShopOrderGoodsDtos).AfterSalesOrderInfo.RefundAmount);
        Assert.Equal("Mia", mia.OrderUser.NickName);
        // The nickname filter narrows the page to Leo's order alone.
        page = await client.GetFromJsonAsync<PagedResultDto<OrdersPageResponseDto>>($"{OrdersApi}/orders-page?MobileNumberOrNickName=Leo");
        Assert.Equal("Leo", Assert.Single(page.Items).NickName);
        // The after-sales filter keeps only Mia's order, the one that has a request.
        page = await client.GetFromJsonAsync<PagedResultDto<OrdersPageResponseDto>>($"{OrdersApi}/orders-page?IsOrderAfterSales=true");
        Assert.Equal("Mia", Assert.Single(page.Items).NickName);
    }

    [Fact]
    public async Task OrdersPageRefusesACallerOfNoStore()
    {
        // A fresh user id belongs to no store, so the page is refused with BadRequest rather than
        // returning an empty list.
        var response = await host.Client(Guid.NewGuid()).GetAsync($"{OrdersApi}/orders-page");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task UpdateOrderStatusSendsOutAPaidOrderThenCompletesIt()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        var client = host.Client(store.StaffId);
        var url = $"{OrdersApi}/{order.OrderId}/order-status";
        // Paid moves to Delivered, with the carrier fields filled in. The answer reports the
        // status by name.
        var sent = await ReadAsync<OrderCreateUpdateResponseDto>(await client.PutAsJsonAsync(url, new UpdateOrderStatusRequestDto { OrderStatus = OrderStatus.Delivered, ExpressCompany = "SF", ExpressNo = "SF1" }));
        Assert.Equal("Delivered", sent.OrderStatus);
        var page = await client.GetFromJsonAsync<PagedResultDto<OrdersPageResponseDto>>($"{OrdersApi}/orders-page");
        // Once the courier details are stored, the page shows HasLogistics for the order.
        Assert.True(Assert.Single(page.Items).HasLogistics);
        // A Delivered order can then be moved to Completed.
        Assert.Equal("Completed", (await ReadAsync<OrderCreateUpdateResponseDto>(await client.PutAsJsonAsync(url, new UpdateOrderStatusRequestDto { OrderStatus = OrderStatus.Completed }))).OrderStatus);
    }

    /// <summary>
    /// Each case is a step outside Paid to Delivered to Completed. The second GET confirms that the
    /// refused call left the status unchanged.
    /// </summary>
    [Theory]
    [InlineData(OrderStatus.WaitPay, OrderStatus.Delivered)]
    [InlineData(OrderStatus.Paid, OrderStatus.Completed)]
    [InlineData(OrderStatus.Completed, OrderStatus.Paid)]
    public async Task UpdateOrderStatusRefusesOtherSteps(OrderStatus from, OrderStatus to)
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, from);
        var response = await host.Client(store.StaffId).PutAsJsonAsync($"{OrdersApi}/{order.OrderId}/order-status", new UpdateOrderStatusRequestDto { OrderStatus = to });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal(from.ToString(), (await GetOrderAsync(store, order.OrderId)).OrderStatus);
    }

    [Fact]
    public async Task UpdateOrderRemarkKeepsTheRemark()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        await ReadAsync<OrderCreateUpdateResponseDto>(await host.Client(store.StaffId).PutAsJsonAsync($"{OrdersApi}/{order.OrderId}/order-remark", new UpdateOrderRemarkRequestDto { Remark = "Gift wrap" }));
        Assert.Equal("Gift wrap", (await GetOrderAsync(store, order.OrderId)).Remark);
    }

    [Fact]
    public async Task UpdateOrderPriceChangesAnUnpaidOrderOnly()
    {
        var store = await SeedStoreAsync();
        var unpaid = await SeedOrderAsync(store, OrderStatus.WaitPay);
        var paid = await SeedOrderAsync(store, OrderStatus.Paid);
        var client = host.Client(store.StaffId);
        // The new amounts add up to 25, which becomes the unpaid order's ExpectedAmount. The same
        // input sent for the paid order is refused.
        var price = new UpdateOrderPriceRequestDto { OrderAmount = 25, FreightAmount = 0 };
        await ReadAsync<OrderCreateUpdateResponseDto>(await client.PutAsJsonAsync($"{OrdersApi}/{unpaid.OrderId}/order-price", price));
        Assert.Equal(25, (await GetOrderAsync(store, unpaid.OrderId)).ExpectedAmount);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"{OrdersApi}/{paid.OrderId}/order-price", price)).StatusCode);
    }

    [Fact]
    public async Task UpdateOrderAddressChangesTheConsigneeUntilSentOut()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        var sent = await SeedOrderAsync(store, OrderStatus.Delivered);
        var client = host.Client(store.StaffId);
        var address = new UpdateOrderAddressRequestDto { ConsigneeName = "Zoe", ConsigneeDetail = "2 Road" };
        var answer = await ReadAsync<OrderCreateUpdateResponseDto>(await client.PutAsJsonAsync($"{OrdersApi}/{order.OrderId}/order-address", address));
        // The answer echoes the order id and its unchanged Paid status. An address change does not
        // move the order.
        Assert.Equal((order.OrderId, "Paid"), (answer.OrderId, answer.OrderStatus));
        // The ConsigneeDetail that was sent is read back as Address.DetailAddress.
        Assert.Equal("2 Road", (await GetOrderAsync(store, order.OrderId)).Address.DetailAddress);
        // The Delivered order's address can no longer be changed.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"{OrdersApi}/{sent.OrderId}/order-address", address)).StatusCode);
    }

    [Fact]
    public async Task GetOrderGivesTheOrderWithItsLines()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        var dto = await GetOrderAsync(store, order.OrderId);
        Assert.Equal(35, dto.ExpectedAmount);
        Assert.Equal(order.LineId, Assert.Single(dto.ShopOrderGoodsDtos).Id);
    }

    [Fact]
    public async Task CloseOrderClosesAnUnpaidOrderOnly()
    {
        var store = await SeedStoreAsync();
        var unpaid = await SeedOrderAsync(store, OrderStatus.WaitPay);
        var paid = await SeedOrderAsync(store, OrderStatus.Paid);
        var client = host.Client(store.StaffId);
        var response = await client.PostAsync($"{OrdersApi}/{unpaid.OrderId}/close-order", null);
        // The close endpoint answers with the new status as plain text, not as JSON.
        Assert.Equal("Closed", await response.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync($"{OrdersApi}/{paid.OrderId}/close-order", null)).StatusCode);
    }

    [Theory]
    [InlineData("GET", "order")]
    [InlineData("PUT", "order-status")]
    [InlineData("PUT", "order-remark")]
    [InlineData("PUT", "order-price")]
    [InlineData("PUT", "order-address")]
    [InlineData("POST", "close-order")]
    public async Task OrdersOfAnotherStoreAreRefused(string verb, string action)
    {
        // The order belongs to one store, and a second, separate store's staff makes every call.
        var order = await SeedOrderAsync(await SeedStoreAsync(), OrderStatus.WaitPay);
        var other = await SeedStoreAsync();
        var request = new HttpRequestMessage(new HttpMethod(verb), $"{OrdersApi}/{order.OrderId}/{action}");
        // Every PUT gets a body that carries both a Remark and an OrderStatus, so each PUT action
        // has valid-looking input. GET and POST send no body.
        if (verb == "PUT") request.Content = JsonContent.Create(new { Remark = "x", OrderStatus = "Closed" });
        var response = await host.Client(other.StaffId).SendAsync(request);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The error message names "storeUser", which shows the refusal comes from the store check
        // and not from input validation.
        Assert.Contains("storeUser", (await response.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message);
    }

    [Fact]
    public async Task StoreCreateAfterSalesOrderTakesOneOpenRequestOfTheBuyer()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        // A partial request for 20 of the 30 line total puts the order's RefundStatus at "Apply".
        await CreateAfterSaleAsync(order, 20);
        var dto = await GetOrderAsync(store, order.OrderId);
        Assert.Equal("Apply", dto.RefundStatus);
        var input = new CreateStoreAfterSalesOrderRequestDto { OrderId = order.OrderId, ShopOrderGoodsId = order.LineId, RefundAmount = 5 };
        // The same buyer cannot file a second request while the first is open.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client(order.CustomerId).PostAsJsonAsync($"{AfterSalesApi}/store-create-after-sales-order", input)).StatusCode);
        // A user who is not the buyer is refused for the same order.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client(Guid.NewGuid()).PostAsJsonAsync($"{AfterSalesApi}/store-create-after-sales-order", input)).StatusCode);
        var unpaid = await SeedOrderAsync(store, OrderStatus.WaitPay);
        input = new CreateStoreAfterSalesOrderRequestDto { OrderId = unpaid.OrderId, ShopOrderGoodsId = unpaid.LineId, RefundAmount = 5 };
        // An order still at WaitPay cannot get an after-sales request.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client(unpaid.CustomerId).PostAsJsonAsync($"{AfterSalesApi}/store-create-after-sales-order", input)).StatusCode);
    }

    [Fact]
    public async Task AfterSaleStatusChangeReviewsOnceByTheStoresStaffAndHandsTheRefundOn()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        var afterSaleId = await CreateAfterSaleAsync(order);
        var url = $"/api/app/store-after-sales-orders-admin/{afterSaleId}/after-sale-status-change";
        var pass = new AfterSaleStatusChangeRequestDto { Status = RefundStatus.Pass, Remark = "ok" };
        // Staff of a freshly seeded, different store cannot review the request.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client((await SeedStoreAsync()).StaffId).PostAsJsonAsync(url, pass)).StatusCode);
        Assert.Equal(RefundStatus.Pass, (await ReadAsync<AfterSaleStatusChangeResponseDto>(await host.Client(store.StaffId).PostAsJsonAsync(url, pass))).Status);
        // A second Pass on the same request is refused, so a request can be reviewed only once.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client(store.StaffId).PostAsJsonAsync(url, pass)).StatusCode);
        // Approval creates a refund apply row linked to the request. It carries the full 30 that
        // was requested.
        await host.InScopeAsync(async sp =>
            Assert.Equal(30, (await sp.GetRequiredService<IOrderPaySplitRefundApplyRepository>().FirstOrDefaultAsync(x => x.AfterSalesOrderId == afterSaleId)).RefundAmount));
    }

    [Fact]
    public async Task RefundCallBackBooksAVerifiedNoticeAndAnswersFailOtherwise()
    {
        var store = await SeedStoreAsync();
        var order = await SeedOrderAsync(store, OrderStatus.Paid);
        var afterSaleId = await CreateAfterSaleAsync(order);
        await ReadAsync<AfterSaleStatusChangeResponseDto>(await host.Client(store.StaffId).PostAsJsonAsync(
            $"/api/app/store-after-sales-orders-admin/{afterSaleId}/after-sale-status-change", new AfterSaleStatusChangeRequestDto { Status = RefundStatus.Pass }));
        // The apply row is read inside a scope and captured in this variable. It provides the
        // refund number and channel id that the notice has to match.
        OrderPaySplitRefundApply apply = null;
        await host.InScopeAsync(async sp => apply = await sp.GetRequiredService<IOrderPaySplitRefundApplyRepository>().FirstOrDefaultAsync(x => x.AfterSalesOrderId == afterSaleId));
        // The form fields of the provider's notice: the refund request number must be the apply
        // row's OutRequestNo, and the state is SUCCESS.
        var fields = new Dictionary<string, string> { ["refund_trade_no"] = apply.OutRequestNo, ["trade_no"] = "BF1", ["refund_amount"] = "30.00", ["refund_state"] = "SUCCESS" };
        var url = $"{AfterSalesApi}/store-after-sale-order-pay-split-refund-call-back?paymentChannelsId={apply.PaymentChannelsId}";

        // The calls go out with no user. A notice without "trade_no" is answered with status 500
        // and the text "FAIL".
        var missing = await host.Client().PostAsync(url, new FormUrlEncodedContent(fields.Where(x => x.Key != "trade_no")));
        Assert.Equal((HttpStatusCode.InternalServerError, "FAIL"), (missing.StatusCode, await missing.Content.ReadAsStringAsync()));
        // The channel id in the query string is swapped for an unknown one, and the whole notice
        // is refused.
        var unknown = await host.Client().PostAsync(url.Replace(apply.PaymentChannelsId.ToString(), Guid.NewGuid().ToString()), new FormUrlEncodedContent(fields));
        Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
        var ok = await host.Client().PostAsync(url, new FormUrlEncodedContent(fields));
        // The complete notice on the right channel is answered "OK". After it the order reads as
        // Refund and its refund as Refunded.
        Assert.Equal((HttpStatusCode.OK, "OK"), (ok.StatusCode, await ok.Content.ReadAsStringAsync()));
        var dto = await GetOrderAsync(store, order.OrderId);
        Assert.Equal(("Refund", "Refunded"), (dto.OrderStatus, dto.RefundStatus));
    }
}
