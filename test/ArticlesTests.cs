/*
 * Drives the store, admin and public article endpoints and the channel tag endpoints over HTTP,
 * then reads the repositories directly to check the per-store category and tag counters those
 * calls keep. Each test seeds its own store and staff user with SeedStoreAsync and creates
 * articles with CreateAsync through that user's client. It then compares the API answers with the
 * counts CountsAsync reads. The channel id is a field, so all articles and tags in one test share
 * a channel, while store, user and category ids are fresh in every test.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Store.Common;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Store articles over the CMS module, and the channel tag counts they keep.</summary>
public class ArticlesTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test has its own channel id. The
    /// channel tag paging test depends on this, because it filters by channel alone and would
    /// otherwise see other tests' tags.
    /// </summary>
    private readonly Guid _channel = Guid.NewGuid();

    /// <summary>
    /// These records hold only the JSON fields the assertions read. The System.Net.Http.Json
    /// readers use web defaults, which match camelCase names case-insensitively and skip fields no
    /// record declares.
    /// </summary>
    private record Tag(Guid Id, string Name);
    private record Created(Guid Id, Guid ChannelId, List<Tag> TagList);
    /// <summary>
    /// Article declares both TagList and Tags because the public page assertions read Tags. A field
    /// that a given answer does not carry stays null.
    /// </summary>
    private record Article(Guid Id, string Title, bool IsTop, bool IsHot, int Sort, int Status, List<Guid> CategoryList, List<Tag> TagList, List<Tag> Tags, ArticleStore Store);
    private record ArticleStore(Guid Id, string Name);
    private record Page<T>(int TotalCount, List<T> Items);
    private record ChannelTag(Guid TagId, string TagName, int ContentQuantity, int Sort);

    /// <summary>
    /// Writes a store in this test's channel and a staff row that links the returned user id to it
    /// with UserStatus.Pass. autoSave commits both rows before the first request, and every later
    /// call made with host.Client(user) acts as that staff user.
    /// </summary>
    private async Task<(Guid Store, Guid User)> SeedStoreAsync()
    {
        var store = Guid.NewGuid();
        var user = Guid.NewGuid();
        await host.InScopeAsync(async sp =>
        {
            await sp.GetRequiredService<IStoresRepository>().InsertAsync(new Stores(store, _channel, "S", "Shop"), autoSave: true);
            await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
                new Users(Guid.NewGuid(), user, store, "Staff", "1", null, UserStatus.Pass, DateTime.Now), autoSave: true);
        });
        return (store, user);
    }

    /// <summary>
    /// Sends categories as ids and tags as names, always with status 1. The flag test later changes
    /// that status to 0, and the stranger test expects it to still be 1. The method fails the test
    /// unless the answer is 200.
    /// </summary>
    private async Task<Created> CreateAsync(Guid user, string title, Guid[] categories, string[] tags, bool isTop = false, bool isHot = false, int sort = 0)
    {
        var response = await host.Client(user).PostAsJsonAsync("/api/app/articles-store",
            new { channelId = _channel, title, isTop, isHot, sort, status = 1, categoryList = categories, tags });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<Created>();
    }

    /// <summary>
    /// Maps category id and tag name to ContentQuantity for one store. Indexing a name that has no
    /// row throws KeyNotFoundException. The update and delete tests read counts of 0, which shows
    /// that a row is kept after its count falls to zero.
    /// </summary>
    private async Task<(Dictionary<Guid, int> Categories, Dictionary<string, int> Tags)> CountsAsync(Guid store)
    {
        var categories = new Dictionary<Guid, int>();
        var tags = new Dictionary<string, int>();
        await host.InScopeAsync(async sp =>
        {
            // Each call opens a new scope, so the reads reflect everything committed by earlier
            // requests.
            foreach (var row in await sp.GetRequiredService<ICategoriesRepository>().GetListAsync(x => x.StoreId == store))
                categories[row.CategoryId] = row.ContentQuantity;
            foreach (var row in await sp.GetRequiredService<IChannelTagsRepository>().GetListAsync(x => x.StoreId == store))
                tags[row.TagName] = row.ContentQuantity;
        });
        return (categories, tags);
    }

    [Fact]
    public async Task StoreCreatesAnArticleKeepingItsFlagsOnTheLinkAndCountingCategoriesAndTags()
    {
        var (store, user) = await SeedStoreAsync();
        var (news, events) = (Guid.NewGuid(), Guid.NewGuid());

        // Opening counts once toward news, events, red and blue, and Sale adds news and red again.
        // News and red therefore reach 2, while events and blue stay at 1.
        var created = await CreateAsync(user, "Opening", [news, events], ["red", "blue"], isTop: true, sort: 5);
        await CreateAsync(user, "Sale", [news], ["red"]);

        // The tags come back in the order they were sent: red, then blue.
        Assert.Equal(new[] { "red", "blue" }, created.TagList.Select(x => x.Name));
        var article = await host.Client(user).GetFromJsonAsync<Article>($"/api/app/articles-store/{created.Id}");
        Assert.True(article.IsTop);
        Assert.Equal(5, article.Sort);
        // Both sides are sorted first, because the test does not rely on the order in which
        // categories come back.
        Assert.Equal(new[] { news, events }.OrderBy(x => x), article.CategoryList.OrderBy(x => x));
        var (categories, tags) = await CountsAsync(store);
        Assert.Equal(2, categories[news]);
        Assert.Equal(1, categories[events]);
        Assert.Equal(2, tags["red"]);
        Assert.Equal(1, tags["blue"]);
    }

    [Fact]
    public async Task StorePagesItsArticlesByItsOwnFlagsStatusAndKeyword()
    {
        var (_, user) = await SeedStoreAsync();
        // A second store in the same channel, so the pages below show that only the caller's own
        // articles are listed.
        var (_, other) = await SeedStoreAsync();
        var top = await CreateAsync(user, "Spring opening", [], [], isTop: true);
        var hot = await CreateAsync(user, "Summer sale", [], [], isHot: true);
        await CreateAsync(other, "Spring elsewhere", [], [], isTop: true);
        var client = host.Client(user);

        // The other store's "Spring elsewhere" is also top, so a single match shows that the store
        // filter applies together with IsTop.
        var page = await client.GetFromJsonAsync<Page<Article>>($"/api/app/articles-store/page?ChannelId={_channel}&IsTop=true");
        Assert.Equal(top.Id, Assert.Single(page.Items).Id);
        Assert.True(page.Items[0].IsTop);
        page = await client.GetFromJsonAsync<Page<Article>>($"/api/app/articles-store/page?ChannelId={_channel}&Keyword=Summer&IsHot=true&Status=1");
        Assert.Equal(hot.Id, Assert.Single(page.Items).Id);
        // With no flag filter, the count is 2 rather than 3, because the third article belongs to
        // the other store.
        Assert.Equal(2, (await client.GetFromJsonAsync<Page<Article>>($"/api/app/articles-store/page?ChannelId={_channel}")).TotalCount);
    }

    [Fact]
    public async Task UpdateMovesCategoryAndTagCounts()
    {
        var (store, user) = await SeedStoreAsync();
        var (kept, dropped, added) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var created = await CreateAsync(user, "Opening", [kept, dropped], ["red", "blue"]);

        // The body leaves out isTop, isHot, sort and status. Only title, categories and tags are
        // asserted afterwards.
        var response = await host.Client(user).PutAsJsonAsync($"/api/app/articles-store/{created.Id}",
            new { channelId = _channel, title = "Opened", categoryList = new[] { kept, added }, tags = new[] { "blue", "green" } });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var (categories, tags) = await CountsAsync(store);
        // kept was 1 and stays 1, dropped goes from 1 to 0, and added goes from 0 to 1. The count
        // moves only for categories that differ between the old and new lists.
        Assert.Equal((1, 0, 1), (categories[kept], categories[dropped], categories[added]));
        // red goes from 1 to 0, blue stays at 1 because it is in both lists, and green goes from 0
        // to 1.
        Assert.Equal((0, 1, 1), (tags["red"], tags["blue"], tags["green"]));
        var article = await host.Client(user).GetFromJsonAsync<Article>($"/api/app/articles-store/{created.Id}");
        Assert.Equal("Opened", article.Title);
    }

    [Fact]
    public async Task DeleteRemovesTheArticleAndLowersItsCounts()
    {
        var (store, user) = await SeedStoreAsync();
        var category = Guid.NewGuid();
        var created = await CreateAsync(user, "Gone", [category], ["red"]);
        var client = host.Client(user);

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/app/articles-store/{created.Id}")).StatusCode);

        var (categories, tags) = await CountsAsync(store);
        Assert.Equal(0, categories[category]);
        Assert.Equal(0, tags["red"]);
        // After deletion, the store read answers 400 for the missing id, while the public read
        // answers 204.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/api/app/articles-store/{created.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client().GetAsync($"/api/app/articles-public/{created.Id}")).StatusCode);
    }

    [Fact]
    public async Task StatusTopAndHotChangeOnlyTheCallersArticle()
    {
        var (_, user) = await SeedStoreAsync();
        var created = await CreateAsync(user, "Flags", [], []);
        var client = host.Client(user);

        // Each flag is changed through its own PUT with a query parameter and no body.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"/api/app/articles-store/{created.Id}/status?status=0", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"/api/app/articles-store/{created.Id}/top?isTop=true", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"/api/app/articles-store/{created.Id}/hot?isHot=true", null)).StatusCode);

        var article = await client.GetFromJsonAsync<Article>($"/api/app/articles-store/{created.Id}");
        Assert.Equal((0, true, true), (article.Status, article.IsTop, article.IsHot));
    }

    [Fact]
    public async Task AnotherStoresArticleIsRefused()
    {
        var (_, owner) = await SeedStoreAsync();
        var (_, stranger) = await SeedStoreAsync();
        var created = await CreateAsync(owner, "Mine", [], ["red"]);
        var client = host.Client(stranger);

        // The array is built by awaiting each call in turn, so the update and delete run before
        // the flag calls. Every call must answer 400.
        foreach (var response in new[]
                 {
                     await client.GetAsync($"/api/app/articles-store/{created.Id}"),
                     await client.PutAsJsonAsync($"/api/app/articles-store/{created.Id}", new { channelId = _channel, title = "Taken" }),
                     await client.DeleteAsync($"/api/app/articles-store/{created.Id}"),
                     await client.PutAsync($"/api/app/articles-store/{created.Id}/status?status=0", null),
                     await client.PutAsync($"/api/app/articles-store/{created.Id}/top?isTop=true", null),
                     await client.PutAsync($"/api/app/articles-store/{created.Id}/hot?isHot=true", null),
                 })
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);

        var article = await host.Client(owner).GetFromJsonAsync<Article>($"/api/app/articles-store/{created.Id}");
        // The owner's read shows that none of the refused calls changed the title, the top flag or
        // the status.
        Assert.Equal(("Mine", false, 1), (article.Title, article.IsTop, article.Status));
    }

    [Fact]
    public async Task AdminCreatesAnArticleForAStore()
    {
        var (store, _) = await SeedStoreAsync();

        // An admin client with no user names the target store in the query string. The body has no
        // categories, so only the tag count is checked.
        var response = await host.Client().PostAsJsonAsync($"/api/app/articles-admin?storeId={store}",
            new { channelId = _channel, title = "From admin", isHot = true, sort = 4, tags = new[] { "red" } });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var created = await response.Content.ReadFromJsonAsync<Created>();
        var article = await host.Client().GetFromJsonAsync<Article>($"/api/app/articles-public/{created.Id}");
        // The public read returns the store the article was created for, and keeps the hot flag
        // and sort.
        Assert.Equal((store, true, 4), (article.Store.Id, article.IsHot, article.Sort));
        Assert.Equal(1, (await CountsAsync(store)).Tags["red"]);
    }

    [Fact]
    public async Task PublicPagesAStoresArticlesByItsSortWithTagsAndFilters()
    {
        var (store, user) = await SeedStoreAsync();
        var category = Guid.NewGuid();
        var low = await CreateAsync(user, "Low news", [category], ["red"], isTop: true, sort: 1);
        var high = await CreateAsync(user, "High news", [], ["blue"], isHot: true, sort: 9);
        var client = host.Client();
        var url = $"/api/app/articles-public/page?StoreId={store}&ChannelId={_channel}";

        var page = await client.GetFromJsonAsync<Page<Article>>(url);
        // high has sort 9 and low has sort 1, and high is listed first.
        Assert.Equal(new[] { high.Id, low.Id }, page.Items.Select(x => x.Id));
        // Public page items carry their tags in Tags, which holds only blue for high.
        Assert.Equal("blue", Assert.Single(page.Items[0].Tags).Name);
        Assert.Equal(9, page.Items[0].Sort);
        // Only low was created with the category, so the CategoryId filter leaves it alone.
        Assert.Equal(low.Id, Assert.Single((await client.GetFromJsonAsync<Page<Article>>(url + $"&CategoryId={category}")).Items).Id);
        Assert.Equal(low.Id, Assert.Single((await client.GetFromJsonAsync<Page<Article>>(url + "&IsTop=true")).Items).Id);
        Assert.Equal(high.Id, Assert.Single((await client.GetFromJsonAsync<Page<Article>>(url + "&IsHot=true&Keyword=High")).Items).Id);
        // PageIndex counts from 1 here. Page 2 of size 1 holds the second item, low, while
        // TotalCount still reports both items.
        var second = await client.GetFromJsonAsync<Page<Article>>(url + "&PageIndex=2&PageSize=1");
        Assert.Equal((2, low.Id), (second.TotalCount, Assert.Single(second.Items).Id));
    }

    [Fact]
    public async Task PublicSelectsAnArticleWithItsStore()
    {
        var (store, user) = await SeedStoreAsync();
        var created = await CreateAsync(user, "Read me", [], [], isTop: true);

        var article = await host.Client().GetFromJsonAsync<Article>($"/api/app/articles-public/{created.Id}");

        // The store name "Shop" is the one SeedStoreAsync writes, which shows the public read
        // joins the article to its store.
        Assert.Equal(("Read me", store, "Shop", true), (article.Title, article.Store.Id, article.Store.Name, article.IsTop));
        // An id that matches no article answers 204 rather than an error.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client().GetAsync($"/api/app/articles-public/{Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task ChannelTagsCountUpDownAndReplace()
    {
        var (store, _) = await SeedStoreAsync();
        var (tea, coffee) = (Guid.NewGuid(), Guid.NewGuid());
        var client = host.Client();
        // Builds the admin tag body for this channel and store from id and name pairs.
        object Body(params (Guid Id, string Name)[] tags) => new { channelId = _channel, storeId = store, tags = tags.Select(t => new { id = t.Id, name = t.Name }) };

        // tea appears twice in one request and coffee once. Together with the next call, tea
        // reaches only 2 and coffee 1, so a repeated id within one request is counted once.
        await client.PostAsJsonAsync("/api/app/channel-tags-admin", Body((tea, "tea"), (tea, "tea"), (coffee, "coffee")));
        await client.PostAsJsonAsync("/api/app/channel-tags-admin", Body((tea, "tea")));
        Assert.Equal((2, 1), ((await CountsAsync(store)).Tags["tea"], (await CountsAsync(store)).Tags["coffee"]));

        // Tags are bound from the query string as Tags[i].Id. coffee is listed twice yet ends at
        // 0, starting from 1.
        var removed = await client.DeleteAsync($"/api/app/channel-tags-admin?ChannelId={_channel}&StoreId={store}&Tags[0].Id={coffee}&Tags[1].Id={coffee}");
        Assert.Equal(HttpStatusCode.OK, removed.StatusCode);
        Assert.Equal(0, (await CountsAsync(store)).Tags["coffee"]);

        // Before this call tea is 2 and coffee 0, and afterwards both are 1. The tea in the body
        // is therefore counted down by one, and the coffee named in the query string is counted up
        // by one.
        var replaced = await client.PutAsJsonAsync($"/api/app/channel-tags-admin?ChannelId={_channel}&StoreId={store}&Tags[0].Id={coffee}&Tags[0].Name=coffee", Body((tea, "tea")));
        Assert.Equal(HttpStatusCode.OK, replaced.StatusCode);
        Assert.Equal((1, 1), ((await CountsAsync(store)).Tags["tea"], (await CountsAsync(store)).Tags["coffee"]));
    }

    [Fact]
    public async Task PublicPagesAChannelsTagsBySortType()
    {
        var (_, user) = await SeedStoreAsync();
        // rare is used once and common twice, which gives the quantities 1 and 2 that the QUANTITY
        // order is checked against.
        await CreateAsync(user, "One", [], ["rare", "common"]);
        await CreateAsync(user, "Two", [], ["common"]);
        await host.InScopeAsync(async sp =>
        {
            var repository = sp.GetRequiredService<IChannelTagsRepository>();
            // The channel is unique to this test, so the name filter finds this test's rare row.
            var rare = await repository.FirstOrDefaultAsync(x => x.ChannelId == _channel && x.TagName == "rare");
            // rare gets a higher Sort than common, so SORT order and QUANTITY order differ.
            rare.Sort = 10;
            await repository.UpdateAsync(rare, autoSave: true);
        });
        var url = $"/api/app/channel-tags-public/page?ChannelId={_channel}";

        var byQuantity = await host.Client().GetFromJsonAsync<Page<ChannelTag>>(url + "&SortType=QUANTITY");
        // PageSize=1 keeps only the first tag in SORT order, while TotalCount still counts both
        // tags.
        var bySort = await host.Client().GetFromJsonAsync<Page<ChannelTag>>(url + "&SortType=SORT&PageSize=1");

        Assert.Equal(new[] { ("common", 2), ("rare", 1) }, byQuantity.Items.Select(x => (x.TagName, x.ContentQuantity)));
        Assert.Equal((2, "rare"), (bySort.TotalCount, Assert.Single(bySort.Items).TagName));
    }
}
