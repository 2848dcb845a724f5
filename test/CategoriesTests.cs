/*
 * Drives the store-category endpoints over HTTP and checks what they leave in the repositories.
 * Each test seeds its own store and staff user directly through repositories, creates categories
 * as that user through the categories-store API, and then reads the store's content counters back
 * from ICategoriesRepository. The tests cover the store-side, public, counter (categories-admin
 * and categories) and listing-link (store-categories-store) routes, including refusals for callers
 * of another store or of no store. Every seeded store shares one channel id, so exact-list
 * assertions show that listings are narrowed by store as well as by channel.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Store categories: the site categories a store owns, their content counters, its listing links.</summary>
public class CategoriesTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// Static, so every store seeded by any test in this class sits in this one channel. Any test
    /// that expects an exact list therefore depends on the endpoints filtering by store, not only
    /// by channel.
    /// </summary>
    private static readonly Guid Channel = Guid.NewGuid();

    /// <summary>
    /// These records hold only the response fields the tests read. The web JSON defaults used by
    /// ReadFromJsonAsync match the camelCase names to these properties case-insensitively.
    /// </summary>
    private record Created(Guid Id);
    private record Category(Guid Id, Guid ChannelId, string Title, int Sort);
    private record Page(int TotalCount, List<Category> Items);

    /// <summary>A store with one staff member; returns the store and the staff member's user id.</summary>
    private async Task<(Guid Store, Guid User)> SeedStoreAsync()
    {
        var store = Guid.NewGuid();
        var user = Guid.NewGuid();
        await host.InScopeAsync(async sp =>
        {
            // The rows are saved with autoSave so they are committed before the HTTP calls that
            // follow, which run in other scopes. The Users row with UserStatus.Pass is what links
            // the user id to the store for the store-side endpoints.
            await sp.GetRequiredService<IStoresRepository>().InsertAsync(new Stores(store, Channel, "S", "Shop"), autoSave: true);
            await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
                new Users(Guid.NewGuid(), user, store, "Staff", "1", null, UserStatus.Pass, DateTime.Now), autoSave: true);
        });
        return (store, user);
    }

    /// <summary>
    /// Creates a category as the given staff user in the shared channel and fails the test unless
    /// the answer is 200. The new id is read from the Id field of the body.
    /// </summary>
    private async Task<Guid> CreateCategoryAsync(Guid user, string title, int sort)
    {
        var response = await host.Client(user).PostAsJsonAsync("/api/app/categories-store", new { channelId = Channel, title, sort });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<Created>()).Id;
    }

    /// <summary>
    /// Maps category id to ContentQuantity for every counter row of one store. A category with no
    /// row is simply absent from the map, which is how deletion is checked below.
    /// </summary>
    private async Task<Dictionary<Guid, int>> CountersAsync(Guid store)
    {
        var counters = new Dictionary<Guid, int>();
        await host.InScopeAsync(async sp =>
        {
            foreach (var row in await sp.GetRequiredService<ICategoriesRepository>().GetListAsync(x => x.StoreId == store))
                counters[row.CategoryId] = row.ContentQuantity;
        });
        return counters;
    }

    [Fact]
    public async Task StoreCreatesPagesGetsUpdatesAndDeletesItsCategories()
    {
        var (store, user) = await SeedStoreAsync();
        var news = await CreateCategoryAsync(user, "News", 1);
        var events = await CreateCategoryAsync(user, "Events", 9);
        // Creating a category through the store API also creates the store's counter row for it,
        // starting at zero.
        Assert.Equal(0, (await CountersAsync(store))[news]);
        var client = host.Client(user);

        // Events (sort 9) comes before News (sort 1), so the store page orders by Sort descending.
        // It returns only this store's two categories, even though stores from other tests share
        // the channel.
        var page = await client.GetFromJsonAsync<Page>($"/api/app/categories-store/page?ChannelId={Channel}&PageSize=10");
        Assert.Equal(new[] { events, news }, page.Items.Select(x => x.Id));
        // Keyword New matches the title News but not Events, so the keyword narrows the page by
        // title.
        page = await client.GetFromJsonAsync<Page>($"/api/app/categories-store/page?ChannelId={Channel}&Keyword=New");
        Assert.Equal(news, Assert.Single(page.Items).Id);

        var updated = await client.PutAsJsonAsync($"/api/app/categories-store/{news}", new { channelId = Channel, title = "Latest", sort = 3 });
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        // The read-back confirms that the update stored the new title.
        Assert.Equal("Latest", (await client.GetFromJsonAsync<Category>($"/api/app/categories-store/{news}")).Title);

        // Deleting removes the store's counter row for the category. A later read of the deleted
        // id answers 400 rather than 404.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/app/categories-store/{news}")).StatusCode);
        Assert.False((await CountersAsync(store)).ContainsKey(news));
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/api/app/categories-store/{news}")).StatusCode);
    }

    [Fact]
    public async Task AnotherStoresCategoryOrACallerWithoutStoreIsRefused()
    {
        var (_, owner) = await SeedStoreAsync();
        var (_, stranger) = await SeedStoreAsync();
        var category = await CreateCategoryAsync(owner, "Mine", 1);
        var client = host.Client(stranger);

        // Each request is awaited in turn while the array is built, so the get, put and delete all
        // run before any assertion. Every one of them must be refused with a message naming
        // StoreCategory.
        foreach (var response in new[]
                 {
                     await client.GetAsync($"/api/app/categories-store/{category}"),
                     await client.PutAsJsonAsync($"/api/app/categories-store/{category}", new { channelId = Channel, title = "Taken" }),
                     await client.DeleteAsync($"/api/app/categories-store/{category}"),
                 })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("StoreCategory", (await response.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message);
        }

        // A user id with no store link at all gets a message naming UserStore instead.
        var noStore = await host.Client(Guid.NewGuid()).GetAsync($"/api/app/categories-store/page?ChannelId={Channel}");
        Assert.Contains("UserStore", (await noStore.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message);
        // The owner still reads the original title, so the refused update and delete left the row
        // untouched.
        Assert.Equal("Mine", (await host.Client(owner).GetFromJsonAsync<Category>($"/api/app/categories-store/{category}")).Title);
    }

    [Fact]
    public async Task PublicPagesAStoresCategoriesOfOneChannelBySort()
    {
        var (store, user) = await SeedStoreAsync();
        var low = await CreateCategoryAsync(user, "Low", 1);
        var high = await CreateCategoryAsync(user, "High", 5);
        // This category is in the same store but a different channel, so it must not show up in
        // the public page of Channel.
        await host.Client(user).PostAsJsonAsync("/api/app/categories-store", new { channelId = Guid.NewGuid(), title = "Elsewhere", sort = 9 });
        // No user id is given, so the public endpoint is called anonymously.
        var client = host.Client();

        // Sorted as High(5) then Low(1), with one item per page, PageIndex 2 returns Low, so
        // PageIndex counts from 1. TotalCount is 2 because the other channel's category is left
        // out.
        var page = await client.GetFromJsonAsync<Page>($"/api/app/categories-public/page?StoreId={store}&ChannelId={Channel}&PageIndex=2&PageSize=1");
        Assert.Equal(2, page.TotalCount);
        Assert.Equal(low, Assert.Single(page.Items).Id);
        page = await client.GetFromJsonAsync<Page>($"/api/app/categories-public/page?StoreId={store}&ChannelId={Channel}");
        Assert.Equal(new[] { high, low }, page.Items.Select(x => x.Id));

        // Without a StoreId the public page is refused with a message naming StoreId. An unknown
        // store id gets a message containing store.
        var blank = await client.GetAsync($"/api/app/categories-public/page?ChannelId={Channel}");
        Assert.Contains("StoreId", (await blank.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message);
        var unknown = await client.GetAsync($"/api/app/categories-public/page?StoreId={Guid.NewGuid()}&ChannelId={Channel}");
        Assert.Contains("store", (await unknown.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message);
    }

    /// <summary>
    /// Both counter services run through the same cases, so they must behave alike.
    /// </summary>
    [Theory]
    [InlineData("categories-admin")]
    [InlineData("categories")]
    public async Task CreateRaisesCountersAndAddsMissingLinksOnce(string service)
    {
        var (store, user) = await SeedStoreAsync();
        var linked = await CreateCategoryAsync(user, "Linked", 1);
        // An id that has no counter row for this store yet.
        var missing = Guid.NewGuid();

        // Called anonymously. The id missing appears twice but ends at 1, so duplicates in one
        // request count once, and its absent row is created rather than skipped. The id linked
        // goes from 0 to 1.
        var response = await host.Client().PostAsJsonAsync($"/api/app/{service}", new { storeId = store, newCategoryIds = new[] { linked, missing, missing } });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var counters = await CountersAsync(store);
        Assert.Equal(1, counters[linked]);
        Assert.Equal(1, counters[missing]);
    }

    [Theory]
    [InlineData("categories-admin")]
    [InlineData("categories")]
    public async Task UpdateMovesCountersFromOldToNewNeverBelowZero(string service)
    {
        var (store, user) = await SeedStoreAsync();
        var old = await CreateCategoryAsync(user, "Old", 1);
        var empty = await CreateCategoryAsync(user, "Empty", 1);
        var fresh = Guid.NewGuid();
        var client = host.Client();
        // This first call takes old from 0 to 1.
        await client.PostAsJsonAsync($"/api/app/{service}", new { storeId = store, newCategoryIds = new[] { old } });

        // Trace: old goes from 1 to 0, and empty stays at 0 instead of dropping to -1. The id
        // fresh has no row, so its row is created at 1.
        var response = await client.PutAsJsonAsync($"/api/app/{service}", new { storeId = store, oldCategoryIds = new[] { old, empty }, newCategoryIds = new[] { fresh } });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var counters = await CountersAsync(store);
        Assert.Equal(0, counters[old]);
        Assert.Equal(0, counters[empty]);
        Assert.Equal(1, counters[fresh]);
    }

    [Theory]
    [InlineData("categories-admin")]
    [InlineData("categories")]
    public async Task DeleteLowersOnlyThisStoresCountersNeverBelowZero(string service)
    {
        var (store, user) = await SeedStoreAsync();
        // A second store links the same category, so its counter can show that the delete is
        // scoped by StoreId.
        var (otherStore, _) = await SeedStoreAsync();
        var category = await CreateCategoryAsync(user, "Counted", 1);
        var client = host.Client();
        await client.PostAsJsonAsync($"/api/app/{service}", new { storeId = store, newCategoryIds = new[] { category } });
        // Both stores now hold 1 for the category; this link creates the other store's row.
        await client.PostAsJsonAsync($"/api/app/{service}", new { storeId = otherStore, newCategoryIds = new[] { category } });

        // The same delete runs twice for one store, with the ids passed in the query string. The
        // first call takes the counter from 1 to 0; the second leaves it at 0 and still answers
        // 200.
        await client.DeleteAsync($"/api/app/{service}?StoreId={store}&OldCategoryIds={category}");
        var response = await client.DeleteAsync($"/api/app/{service}?StoreId={store}&OldCategoryIds={category}");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(0, (await CountersAsync(store))[category]);
        // The other store's counter is untouched by both deletes.
        Assert.Equal(1, (await CountersAsync(otherStore))[category]);
    }

    [Fact]
    public async Task InsertReplacesTheStoresListingCategories()
    {
        var (store, user) = await SeedStoreAsync();
        var (first, second, third) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var client = host.Client(user);

        await client.PostAsJsonAsync("/api/app/store-categories-store", new { storeId = store, categories = new[] { first, second } });
        // The second insert names second and third, so first must be dropped and second kept. The
        // call replaces the whole set rather than adding to it.
        var response = await client.PostAsJsonAsync("/api/app/store-categories-store", new { storeId = store, categories = new[] { second, third } });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var (_, otherUser) = await SeedStoreAsync();
        // A staff user of a different store who posts for this store is refused, and the check
        // below shows the refused call changed nothing.
        response = await host.Client(otherUser).PostAsJsonAsync("/api/app/store-categories-store", new { storeId = store, categories = new[] { first } });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        List<Guid> linked = null;
        await host.InScopeAsync(async sp =>
            linked = (await sp.GetRequiredService<IStoreCategoriesRepository>().GetListAsync(x => x.StoreId == store)).Select(x => x.CategoryId).ToList());
        // Both sides are sorted before comparing, because the repository returns rows in no set
        // order.
        Assert.Equal(new[] { second, third }.OrderBy(x => x), linked.OrderBy(x => x));
    }
}
