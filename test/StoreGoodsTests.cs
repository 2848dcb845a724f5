/*
 * Drives the store-goods APIs over HTTP: the store route, where the X-User-Id header picks the
 * caller's store, and the public route, where the store comes from the query. Each test seeds its
 * own site, channel, store and store user with random codes. It then creates goods through the
 * store route, so shop goods, SKUs and the store link are written by service code. Marketing,
 * order, coupon, card and review rows go straight into repositories. All tests share one database,
 * so queries are narrowed by the seeded store, site and channel, and the store-wide activity one
 * test adds is removed again.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Shop.Coupon;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Goods.Admin.Dto;
using QuaviNia.XTime.Shop.Goods.Public.Dto;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.Public.Dtos;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Store goods over HTTP: the store side (the caller's store) and the public side (by store id).</summary>
public class StoreGoodsTests(HostFixture host) : IClassFixture<HostFixture>
{
    private const string StoreApi = "/api/app/store-goods-store";
    private const string PublicApi = "/api/app/store-goods-public";

    /// <summary>
    /// Page builds the query the public routes need to find this store's goods: store id plus site
    /// and channel codes.
    /// </summary>
    private record Seeded(Guid StoreId, Guid UserId, string Site, string Channel, Guid CategoryId)
    {
        public string Page => $"StoreId={StoreId}&SiteCode={Site}&ChannelCode={Channel}";
    }

    private async Task<Seeded> SeedStoreAsync()
    {
        // Eight hex characters of a new GUID keep the site, channel and store codes of each seeded
        // store distinct in the shared database.
        var n = Guid.NewGuid().ToString("N")[..8];
        var shop = new Seeded(Guid.NewGuid(), Guid.NewGuid(), "site" + n, "ch" + n, Guid.NewGuid());
        await host.InScopeAsync(async sp =>
        {
            // The positional true is autoSave, so each row is written before the HTTP calls that
            // follow.
            await sp.GetRequiredService<ISitesRepository>().InsertAsync(new Sites(Guid.NewGuid(), shop.Site), true);
            await sp.GetRequiredService<IChannelsRepository>().InsertAsync(new Channels(Guid.NewGuid(), shop.Channel), true);
            await sp.GetRequiredService<IStoresRepository>().InsertAsync(new Stores(shop.StoreId, Guid.NewGuid(), n, "Store " + n), true);
            await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
                new Users(Guid.NewGuid(), shop.UserId, shop.StoreId, "Ann", "1", "1", Enum.Store.UserStatus.Pass, DateTime.Now), true);
        });
        return shop;
    }

    /// <summary>
    /// Each SKU gets a fresh code from a new GUID, and Sort copies the price as an int. The share
    /// becomes the SKU's DivideAccountsValue, which the detail tests read back (8 for "250g").
    /// </summary>
    private static StoreGoodsSkuRequestDto Sku(string spec, decimal price, int stock, int share) => new()
    {
        Specifications = spec, Code = "C-" + Guid.NewGuid().ToString("N")[..6], Price = price, Stock = stock, Sort = (int)price,
        DivideAccountsType = 1, DivideAccountsValue = share
    };

    /// <summary>Goods on sale with SKUs "100g" (20, stock 10) and "250g" (45, stock 4).</summary>
    private async Task<GoodsCreateUpdateResponseDto> CreateGoodsAsync(Seeded shop, string name = "Green tea")
    {
        var input = new StoreGoodsCreateRequestDto
        {
            SiteCode = shop.Site, ChannelCode = shop.Channel, Name = name, Introduce = "<p>Spring</p>", Price = 20, Status = 1,
            CategoryIds = { shop.CategoryId }, GoodsSkus = { Sku("100g", 20, 10, 5), Sku("250g", 45, 4, 8) }
        };
        // Posted as the store user, so the service links the goods to that user's store without a
        // store id in the body.
        var response = await host.Client(shop.UserId).PostAsJsonAsync(StoreApi + "/goods", input);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<GoodsCreateUpdateResponseDto>();
    }

    /// <summary>
    /// Single fails on zero or several matches, so every specification must appear once within one
    /// goods.
    /// </summary>
    private static Guid SkuOf(GoodsCreateUpdateResponseDto goods, string spec) => goods.SkuInfoDtos.Single(x => x.Specifications == spec).SkuId;

    private Task SeedAsync(Func<IServiceProvider, Task> action) => host.InScopeAsync(action);

    /// <summary>An ongoing flash sale over the "100g" SKU with 6 in activity stock, and 3 sold in it.</summary>
    private async Task<Guid> SeedFlashSaleAsync(GoodsCreateUpdateResponseDto goods, ShopMarketingType type = ShopMarketingType.Flash)
    {
        var marketingId = Guid.NewGuid();
        await SeedAsync(async sp =>
        {
            // The activity runs from a day before now to a day after, so it is ongoing for any
            // request made during the test.
            await sp.GetRequiredService<IMarketingRepository>().InsertAsync(new Marketing(marketingId, "Spring sale", "SALE", type, MarketingStatus.Ongoing,
                ShopMarketingGoodsJoinType.Goods, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), "{}"), true);
            // Activity row for the "100g" SKU only. The tests below read 16 from it as the present
            // price and 6 as the activity stock.
            await sp.GetRequiredService<IMarketingActivityGoodsRepository>().InsertAsync(new MarketingActivityGoods(Guid.NewGuid(), marketingId,
                goods.GoodsId, SkuOf(goods, "100g"), ShopMarketingGoodType.Specified, 1, 0.8m, 16, 6), true);
            // Two order lines in the activity: 3 Paid and 5 WaitPay. The progress test expects
            // only the paid quantity to count.
            await sp.GetRequiredService<IOrderGoodsRepository>().InsertAsync(new OrderGoods(Guid.NewGuid(), Guid.NewGuid(), goods.GoodsId,
                SkuOf(goods, "100g"), marketingId, "Green tea", "100g", 16, 3, OrderStatus.Paid), true);
            await sp.GetRequiredService<IOrderGoodsRepository>().InsertAsync(new OrderGoods(Guid.NewGuid(), Guid.NewGuid(), goods.GoodsId,
                SkuOf(goods, "100g"), marketingId, "Green tea", "100g", 16, 5, OrderStatus.WaitPay), true);
        });
        return marketingId;
    }

    private async Task<T> GetAsync<T>(HttpClient client, string url)
    {
        // Asserts 200 before reading the body, so a refused call fails on the status rather than
        // on deserialising an error answer.
        var response = await client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<T>();
    }

    // ---- store side ----

    [Fact]
    public async Task CreateGoodsWritesShopGoodsAndTheStoreLinkWithItsSharing()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        Assert.Equal(2, goods.SkuInfoDtos.Count);
        await SeedAsync(async sp =>
        {
            // The link row found by GoodsId must carry the caller's store. Its Config text must
            // mention the "250g" SKU id, since the sharing is kept there.
            var link = await sp.GetRequiredService<IStoreGoodsRepository>().FirstOrDefaultAsync(x => x.GoodsId == goods.GoodsId);
            Assert.Equal(shop.StoreId, link.StoreId);
            Assert.Contains(SkuOf(goods, "250g").ToString(), link.Config);
        });
    }

    [Fact]
    public async Task GetGoodsLaysTheStoresSharingOverTheShopDetail()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        // The detail is the shop goods with the store's sharing laid over it, so "250g" shows the
        // 8 set at creation.
        var detail = await GetAsync<StoreGoodsDetailDto>(host.Client(shop.UserId), $"{StoreApi}/{goods.GoodsId}/goods");
        Assert.Equal("Green tea", detail.Name);
        Assert.Equal(8, detail.GoodsSkus.Single(x => x.Specifications == "250g").DivideAccountsValue);
    }

    [Fact]
    public async Task GetGoodsIntroduceAnswersTheIntroduction()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        // GetStringAsync reads the raw body, so the introduction must come back as the posted HTML
        // itself, not as a quoted JSON string.
        Assert.Equal("<p>Spring</p>", await host.Client(shop.UserId).GetStringAsync($"{StoreApi}/{goods.GoodsId}/goods-introduce"));
    }

    [Fact]
    public async Task UpdateGoodsStatusAndRecommendChangeTheShopGoods()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var client = host.Client(shop.UserId);
        // Status 0 and IsRecommend true are sent by separate calls, and the detail must show both.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"{StoreApi}/{goods.GoodsId}/goods-status", new GoodsStatusRequestDto { Status = 0 })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"{StoreApi}/{goods.GoodsId}/is-recommend-goods", new GoodsIsRecommendRequestDto { IsRecommend = true })).StatusCode);
        var detail = await GetAsync<StoreGoodsDetailDto>(client, $"{StoreApi}/{goods.GoodsId}/goods");
        Assert.Equal(0, detail.Status);
        Assert.True(detail.IsRecommend);
    }

    [Fact]
    public async Task UpdateGoodsKeepsSkusBySpecificationsAndReplacesTheSharing()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var client = host.Client(shop.UserId);
        // The update lists "100g" again and "500g" in place of "250g". The SKU matched by
        // specification keeps its id, "250g" is gone, and the "100g" share is now 6.
        var input = new StoreGoodsUpdateRequestDto { Name = "Green tea 2", GoodsSkus = { Sku("100g", 22, 10, 6), Sku("500g", 80, 2, 9) } };
        var response = await client.PutAsJsonAsync($"{StoreApi}/{goods.GoodsId}/goods", input);
        var updated = await response.Content.ReadFromJsonAsync<GoodsCreateUpdateResponseDto>();
        Assert.Equal(SkuOf(goods, "100g"), SkuOf(updated, "100g"));
        var detail = await GetAsync<StoreGoodsDetailDto>(client, $"{StoreApi}/{goods.GoodsId}/goods");
        Assert.Equal(new[] { "100g", "500g" }, detail.GoodsSkus.Select(x => x.Specifications).OrderBy(x => x));
        Assert.Equal(6, detail.GoodsSkus.Single(x => x.Specifications == "100g").DivideAccountsValue);
    }

    [Fact]
    public async Task StockAdjustmentAddsAndRefusesNegativeStock()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var client = host.Client(shop.UserId);
        var url = $"{StoreApi}/{goods.GoodsId}/stock-adjustment";
        // Stock 4 plus 3 gives 7. A further −8 would leave −1, so it answers 400 and the stock
        // stays 7.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync(url, new GoodsStockAdjustmentRequestDto { SkuId = SkuOf(goods, "250g"), Quantity = 3 })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync(url, new GoodsStockAdjustmentRequestDto { SkuId = SkuOf(goods, "250g"), Quantity = -8 })).StatusCode);
        var detail = await GetAsync<StoreGoodsDetailDto>(client, $"{StoreApi}/{goods.GoodsId}/goods");
        Assert.Equal(7, detail.GoodsSkus.Single(x => x.Specifications == "250g").Stock);
    }

    [Fact]
    public async Task DeleteGoodsTakesThemOffTheStorePage()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var client = host.Client(shop.UserId);
        // After the delete, the store's goods page for its site and channel counts 0.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"{StoreApi}/{goods.GoodsId}/goods")).StatusCode);
        var page = await GetAsync<PagedResultDto<GoodsPageResponseDto>>(client, $"{StoreApi}/goods-page?SiteCode={shop.Site}&ChannelCode={shop.Channel}");
        Assert.Equal(0, page.TotalCount);
    }

    [Fact]
    public async Task GoodsPageListsTheStoresGoodsAndMarksSkusInAnActivityOfTheWindow()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        // Goods of a second store, with their own site and channel, must not appear on this
        // store's page.
        await CreateGoodsAsync(await SeedStoreAsync());
        var marketingId = await SeedFlashSaleAsync(goods);
        // This window starts two days ahead, after the activity has ended, so no SKU is marked in
        // it.
        var window = $"MarketingStartTime={DateTime.Now.AddDays(2):yyyy-MM-dd}&MarketingEndTime={DateTime.Now.AddDays(9):yyyy-MM-dd}";
        var url = $"{StoreApi}/goods-page?SiteCode={shop.Site}&ChannelCode={shop.Channel}&";
        var client = host.Client(shop.UserId);
        // A window from today to three days ahead overlaps the activity. "100g" is marked with the
        // activity id and "250g" is not.
        var item = Assert.Single((await GetAsync<PagedResultDto<GoodsPageResponseDto>>(client, url + $"MarketingStartTime={DateTime.Now:yyyy-MM-dd}&MarketingEndTime={DateTime.Now.AddDays(3):yyyy-MM-dd}")).Items);
        Assert.Equal(marketingId, item.GoodSku.Single(x => x.IsMarketing).MarketingId);
        Assert.Equal("250g", item.GoodSku.Single(x => !x.IsMarketing).Specifications);
        item = Assert.Single((await GetAsync<PagedResultDto<GoodsPageResponseDto>>(client, url + window)).Items);
        Assert.DoesNotContain(item.GoodSku, x => x.IsMarketing);
    }

    [Fact]
    public async Task GoodsSkuPagePagesOneRowPerSku()
    {
        var shop = await SeedStoreAsync();
        await CreateGoodsAsync(shop);
        // Two SKUs at one per page: page 2 must hold "250g". So there is one row per SKU, with
        // "100g" first.
        var request = new GoodsSkuPageRequestDto { SiteCode = shop.Site, ChannelCode = shop.Channel, PageIndex = 2, PageSize = 1 };
        var response = await host.Client(shop.UserId).PostAsJsonAsync($"{StoreApi}/goods-sku-page", request);
        var page = await response.Content.ReadFromJsonAsync<PagedResultDto<GoodsSkuPageResponseDto>>();
        Assert.Equal(2, page.TotalCount);
        Assert.Equal("250g", Assert.Single(page.Items).Specifications);
    }

    [Theory]
    [InlineData("GET", "goods")]
    [InlineData("GET", "goods-introduce")]
    [InlineData("PUT", "goods-status")]
    [InlineData("PUT", "goods")]
    [InlineData("DELETE", "goods")]
    [InlineData("POST", "stock-adjustment")]
    [InlineData("PUT", "is-recommend-goods")]
    public async Task GoodsOfAnotherStoreAreRefused(string verb, string action)
    {
        var goods = await CreateGoodsAsync(await SeedStoreAsync());
        var other = await SeedStoreAsync();
        // One request is built per verb. PUT and POST carry a body with both Status and Quantity,
        // so every listed action gets the input it reads.
        var request = new HttpRequestMessage(new HttpMethod(verb), $"{StoreApi}/{goods.GoodsId}/{action}");
        if (verb is "PUT" or "POST") request.Content = JsonContent.Create(new { Status = 0, Quantity = 1 });
        // Called by the other store's user, each action must answer 400 with a message naming
        // storeGoods, because the goods are not linked to that store.
        var response = await host.Client(other.UserId).SendAsync(request);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("storeGoods", (await response.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message);
    }

    // ---- public side ----

    [Fact]
    public async Task GoodSkuPageGivesEquityCardPricesAndMarketingProgress()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        await SeedFlashSaleAsync(goods);
        var cardId = Guid.NewGuid();
        await SeedAsync(async sp =>
        {
            // The card is made with 99, the value the page must return as ActivationPrice. The
            // "250g" SKU's EquityCardPrice JSON then lists this card's id at price 40.
            await sp.GetRequiredService<IEquityCardsRepository>().InsertAsync(new EquityCards(cardId, "Gold", "Members", 99), true);
            var skus = sp.GetRequiredService<IGoodsSkuRepository>();
            var sku = await skus.GetAsync(SkuOf(goods, "250g"));
            sku.EquityCardPrice = $"[{{\"Id\":\"{cardId}\",\"Price\":40}}]";
            await skus.UpdateAsync(sku, true);
        });
        // PriceDesc puts the 45 "250g" SKU first, with its card price, and the 20 "100g" SKU
        // second, with the flash-sale progress.
        var page = await GetAsync<PagedResultDto<GoodSkuPageResponseDto>>(host.Client(), $"{PublicApi}/good-sku-page?{shop.Page}&SortType=PriceDesc");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal(99, Assert.Single(page.Items[0].ShopGoodsSkuInfo.EquityCardPrice).ActivationPrice);
        Assert.Equal(0.33m, page.Items[1].MarketingInfo.Progress); // 3 paid of 3 + 6 in activity stock; unpaid lines do not count
    }

    [Fact]
    public async Task GoodSkuPageNarrowsToTheActivityAndToTheCoupon()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var marketingId = await SeedFlashSaleAsync(goods);
        Guid specified = Guid.NewGuid(), excluded = Guid.NewGuid();
        await SeedAsync(async sp =>
        {
            var coupons = sp.GetRequiredService<ICouponsRepository>();
            // One coupon names "250g" as its goods; the other excludes "250g". Filtering by each
            // should leave "250g" alone and "100g" alone, in turn.
            await coupons.InsertAsync(new Coupons(specified, ShopGoodsCouponsType.SpecifiedGoods), true);
            await coupons.InsertAsync(new Coupons(excluded, ShopGoodsCouponsType.ExcludeGoods), true);
            var couponsGoods = sp.GetRequiredService<ICouponsGoodsRepository>();
            await couponsGoods.InsertAsync(new CouponsGoods(specified, SkuOf(goods, "250g")), true);
            await couponsGoods.InsertAsync(new CouponsGoods(excluded, SkuOf(goods, "250g")), true);
        });
        // Returns the specifications of the listed SKUs in page order, for the store, site and
        // channel of this test.
        async Task<List<string>> Specs(string query) => (await GetAsync<PagedResultDto<GoodSkuPageResponseDto>>(host.Client(), $"{PublicApi}/good-sku-page?{shop.Page}&{query}"))
            .Items.Select(x => x.ShopGoodsSkuInfo.Specifications).ToList();
        // By activity id or by type Flash, only "100g" is in the activity. No Limited activity
        // exists yet, so that type lists nothing.
        Assert.Equal(new[] { "100g" }, await Specs($"MarketingId={marketingId}"));
        Assert.Equal(new[] { "100g" }, await Specs("MarketingType=Flash"));
        Assert.Empty(await Specs("MarketingType=Limited"));
        // A Limited activity joined by Store rather than by Goods covers every SKU of the store,
        // so both should then be listed.
        var wholeStore = new Marketing(Guid.NewGuid(), "Whole store", "ALL", ShopMarketingType.Limited, MarketingStatus.Ongoing,
            ShopMarketingGoodsJoinType.Store, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), "{}");
        await SeedAsync(sp => sp.GetRequiredService<IMarketingRepository>().InsertAsync(wholeStore, true));
        // The result is held and checked only after the delete below. The store-wide activity is
        // therefore removed even when the count check fails.
        var limited = await Specs("MarketingType=Limited");
        await SeedAsync(sp => sp.GetRequiredService<IMarketingRepository>().DeleteAsync(wholeStore, true)); // the class's other tests share the activities
        Assert.Equal(2, limited.Count);
        Assert.Equal(new[] { "250g" }, await Specs($"CouponsId={specified}"));
        Assert.Equal(new[] { "100g" }, await Specs($"CouponsId={excluded}"));
        // A category id no goods belong to leaves the page empty.
        Assert.Empty(await Specs($"CategoryId={Guid.NewGuid()}"));
    }

    [Fact]
    public async Task GoodSkuPageShowsZeroProgressForAnActivityWithNoStockLeftAndNoOrders()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var marketingId = await SeedFlashSaleAsync(goods);
        await SeedAsync(async sp =>
        {
            // Sets activity stock to 0 and deletes every order line of the activity. Sold plus
            // stock is then 0, and progress must still come out 0, whether the page is filtered by
            // the activity or not.
            var rows = sp.GetRequiredService<IMarketingActivityGoodsRepository>();
            var row = await rows.FirstOrDefaultAsync(x => x.MarketingId == marketingId);
            row.Stock = 0;
            await rows.UpdateAsync(row, true);
            var lines = sp.GetRequiredService<IOrderGoodsRepository>();
            await lines.DeleteManyAsync(await lines.GetListAsync(x => x.MarketingId == marketingId), true);
        });
        var page = await GetAsync<PagedResultDto<GoodSkuPageResponseDto>>(host.Client(), $"{PublicApi}/good-sku-page?{shop.Page}&MarketingId={marketingId}");
        Assert.Equal(0, Assert.Single(page.Items).MarketingInfo.Progress);
        page = await GetAsync<PagedResultDto<GoodSkuPageResponseDto>>(host.Client(), $"{PublicApi}/good-sku-page?{shop.Page}");
        Assert.Equal(0, page.Items.Single(x => x.ShopGoodsSkuInfo.Specifications == "100g").MarketingInfo.Progress);
    }

    [Fact]
    public async Task GetGivesTheDetailWithTheActivityAndRefusesAnotherStore()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var marketingId = await SeedFlashSaleAsync(goods);
        // With StoreId and MarketingId, the detail holds both SKUs and the activity's single row
        // at present price 16.
        var detail = await GetAsync<Shop.Goods.Public.Dto.GoodsDetailDto>(host.Client(), $"{PublicApi}/{goods.GoodsId}?StoreId={shop.StoreId}&MarketingId={marketingId}");
        Assert.Equal(2, detail.GoodsSkus.Count);
        Assert.Equal(16, Assert.Single(detail.MarketingInfos).PresentPrice);
        var other = await SeedStoreAsync();
        // The same goods asked for under another store's id answers 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client().GetAsync($"{PublicApi}/{goods.GoodsId}?StoreId={other.StoreId}")).StatusCode);
    }

    [Fact]
    public async Task GetShopGoodsBySkuNeedsEveryGoodsInTheStore()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var foreign = await CreateGoodsAsync(await SeedStoreAsync(), "Coffee");
        // Both SKUs belong to goods of this store, so two items return. Adding one SKU of another
        // store's goods makes the whole request answer 400.
        var url = $"{PublicApi}/shop-goods-by-sku?StoreId={shop.StoreId}&SkuIds={SkuOf(goods, "100g")}&SkuIds={SkuOf(goods, "250g")}";
        Assert.Equal(2, (await GetAsync<ShopGoodsBySKUResponseDto>(host.Client(), url)).Items.Count);
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client().GetAsync(url + $"&SkuIds={SkuOf(foreign, "100g")}")).StatusCode);
    }

    [Fact]
    public async Task GetGoodsInfoBySkuCodeFindsTheGoodsOfTheCode()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        string code = null;
        // The SKU code was generated in Sku() and is not kept here, so it is read back from the
        // repository.
        await SeedAsync(async sp => code = (await sp.GetRequiredService<IGoodsSkuRepository>().GetAsync(SkuOf(goods, "250g"))).Code);
        var detail = await GetAsync<Shop.Goods.Public.Dto.GoodsDetailDto>(host.Client(), $"{PublicApi}/goods-info-by-sku-code?StoreId={shop.StoreId}&Code={code}");
        Assert.Equal(goods.GoodsId, detail.Id);
    }

    [Fact]
    public async Task GetShopGoodsSkuReviewsPagePagesTheSkusReviewsOfOneType()
    {
        var shop = await SeedStoreAsync();
        var goods = await CreateGoodsAsync(shop);
        var skuId = SkuOf(goods, "100g");
        await SeedAsync(async sp =>
        {
            var reviews = sp.GetRequiredService<IGoodsReviewsRepository>();
            // Two reviews of the same SKU with different numbers. The ReviewType=3 query must
            // return only "Stale", and the count must be 1.
            await reviews.InsertAsync(new GoodsReviews(Guid.NewGuid(), shop.Site, shop.Channel, goods.GoodsId, skuId, Guid.NewGuid(), 1, 5, "Fragrant"), true);
            await reviews.InsertAsync(new GoodsReviews(Guid.NewGuid(), shop.Site, shop.Channel, goods.GoodsId, skuId, Guid.NewGuid(), 3, 1, "Stale"), true);
        });
        var page = await GetAsync<ShopGoodsSkuReviewsPageResponseDto>(host.Client(), $"{PublicApi}/shop-goods-sku-reviews-page?{shop.Page}&SkuId={skuId}&ReviewType=3");
        Assert.Equal(1, page.TotalCount);
        Assert.Equal("Stale", page.Items.Single().Content);
    }
}
