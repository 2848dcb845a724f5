/*
 * Drives application client listing and per-store navigation entries over HTTP. Every navigation
 * entry is created under the one AppClient id fixed for the class, so tests are kept apart only by
 * the new store each SeedStoreUserAsync call makes. CreateAsync posts as a user, and the server
 * fills in that user's store. TopLevelAsync reads up to 50 of that store's entries and keeps the
 * ones without a parent; the move tests use it to read Sort values after the server renumbers
 * siblings.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Application clients and the navigation entries of a store's application client.</summary>
public class ApplicationTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// Static, so all tests of the class and all of their stores share one application client id.
    /// </summary>
    private static readonly Guid AppClient = Guid.NewGuid();

    /// <summary>
    /// Holds only the navigation DTO fields the tests read; the JSON names are matched without
    /// regard to case.
    /// </summary>
    private record Nav(Guid Id, Guid StoreId, Guid? ParentId, string Title, string Parameter, string Permission, bool IsShow, int Sort);
    private record Page(int TotalCount, List<Nav> Items);
    private record Client(Guid Id, Guid ApplicationId, string Name);

    /// <summary>A user who works for a new store; returns the store and the user.</summary>
    private async Task<(Guid Store, Guid User)> SeedStoreUserAsync()
    {
        // The store id is returned as well as the user, so tests can check that created entries
        // carry it.
        var (store, user) = (Guid.NewGuid(), Guid.NewGuid());
        await host.InScopeAsync(async sp => await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
            new Users(Guid.NewGuid(), user, store, "Staff", "1", null, UserStatus.Pass, DateTime.Now), autoSave: true));
        return (store, user);
    }

    private async Task<Nav> CreateAsync(Guid user, string title, int sort, Guid? parentId = null, bool isShow = true)
    {
        // Every entry is sent with parameter "p=1" and permission "Nav." plus the title; the
        // create test checks both values come back unchanged.
        var response = await host.Client(user).PostAsJsonAsync("/api/app/navigations-store",
            new { applicationClientId = AppClient, parentId, title, isShow, sort, parameter = "p=1", permission = "Nav." + title });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<Nav>();
    }

    private async Task<List<Nav>> TopLevelAsync(Guid user)
    {
        // Filters by the shared client only. The server limits the results to the caller's store,
        // and PageSize=50 covers every entry a test makes.
        var page = await host.Client(user).GetFromJsonAsync<Page>($"/api/app/navigations-store/page?ApplicationClientId={AppClient}&PageSize=50");
        return page.Items.Where(x => x.ParentId == null).ToList();
    }

    [Fact]
    public async Task ClientsOfTheSameApplicationAreListed()
    {
        // mini and web belong to one application; the third client belongs to another one and must
        // not be listed.
        var (app, mini, web) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        await host.InScopeAsync(async sp =>
        {
            var clients = sp.GetRequiredService<IApplicationClientsRepository>();
            await clients.InsertAsync(new ApplicationClients(mini, app, "mini", null), autoSave: true);
            await clients.InsertAsync(new ApplicationClients(web, app, "web", null), autoSave: true);
            await clients.InsertAsync(new ApplicationClients(Guid.NewGuid(), Guid.NewGuid(), "other", null), autoSave: true);
        });
        var http = host.Client((await SeedStoreUserAsync()).User);

        // Asking with one client's id lists every client of its application, that client included.
        // The server's order is not asserted, so the names are sorted before comparing.
        var list = await http.GetFromJsonAsync<List<Client>>($"/api/app/application-clients-store?applicationClientId={mini}");
        Assert.Equal(new[] { "mini", "web" }, list.Select(x => x.Name).Order());
        // An unknown client id is refused with 400 instead of an empty list.
        Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync($"/api/app/application-clients-store?applicationClientId={Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task StoreCreatesGetsPagesUpdatesAndDeletesNavigations()
    {
        var (store, user) = await SeedStoreUserAsync();
        var client = host.Client(user);
        var home = await CreateAsync(user, "Home", 2);
        // News is a hidden child of Home, with Sort 1.
        var news = await CreateAsync(user, "News", 1, home.Id, isShow: false);
        // StoreId is not part of the request; it comes from the caller's store.
        Assert.Equal((store, "p=1", "Nav.Home"), (home.StoreId, home.Parameter, home.Permission));

        Assert.Equal("News", (await client.GetFromJsonAsync<Nav>($"/api/app/navigations-store/{news.Id}")).Title);
        // The ParentId filter returns only the direct children of Home.
        var children = await client.GetFromJsonAsync<Page>($"/api/app/navigations-store/page?ApplicationClientId={AppClient}&ParentId={home.Id}");
        Assert.Equal(news.Id, Assert.Single(children.Items).Id);

        var updated = await client.PutAsJsonAsync($"/api/app/navigations-store/{news.Id}", new { parentId = home.Id, title = "Latest", isShow = true, sort = 5 });
        // The "is var n" pattern projects the answer into a tuple, so title, sort and parent are
        // checked in one assertion.
        Assert.Equal(("Latest", 5, home.Id), await updated.Content.ReadFromJsonAsync<Nav>() is var n ? (n.Title, n.Sort, n.ParentId.Value) : default);

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/app/navigations-store/{news.Id}")).StatusCode);
        // Reading a deleted entry answers 400, not 404.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/api/app/navigations-store/{news.Id}")).StatusCode);
    }

    [Fact]
    public async Task PublicPageShowsOnlyShownEntriesOfTheStoreHighestSortFirst()
    {
        var (store, user) = await SeedStoreUserAsync();
        await CreateAsync(user, "Low", 1);
        await CreateAsync(user, "High", 9);
        await CreateAsync(user, "Hidden", 5, isShow: false);
        await CreateAsync((await SeedStoreUserAsync()).User, "Other store", 7);

        // An anonymous call. Hidden and the other store's entry are left out, and the rest are
        // ordered by Sort descending: High (9) before Low (1).
        var page = await host.Client().GetFromJsonAsync<Page>($"/api/app/navigations-public/page?StoreId={store}&ApplicationClientId={AppClient}");
        Assert.Equal(new[] { "High", "Low" }, page.Items.Select(x => x.Title));
        // Leaving out StoreId gives ParameterValueError, so the public page needs a store.
        var missing = await host.Client().GetAsync($"/api/app/navigations-public/page?ApplicationClientId={AppClient}");
        Assert.Equal("XTime:ParameterValueError", (await missing.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Code);
    }

    [Fact]
    public async Task MovingRenumbersTheNewSiblingsOfTheSameStoreOnly()
    {
        var (_, user) = await SeedStoreUserAsync();
        var (_, otherUser) = await SeedStoreUserAsync();
        var home = await CreateAsync(user, "Home", 2);
        await CreateAsync(user, "Menu", 1);
        var news = await CreateAsync(user, "News", 1, home.Id);
        await CreateAsync(otherUser, "Theirs", 7);
        var client = host.Client(user);

        // News comes up to the top level as the first entry: Sort 3, 2, 1 from the first down.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/app/navigations-store/{news.Id}/parent-id", new { parentId = (Guid?)null, index = 0 })).StatusCode);
        // The top level is read back highest Sort first. Home and Menu keep their relative order
        // and shift down to make room for News.
        Assert.Equal(new[] { ("News", 3), ("Home", 2), ("Menu", 1) }, (await TopLevelAsync(user)).Select(x => (x.Title, x.Sort)));

        // Moving within the layer to the last place.
        await client.PutAsJsonAsync($"/api/app/navigations-store/{news.Id}/parent-id", new { parentId = (Guid?)null, index = 2 });
        // Index 2 is the last of three places. News drops to Sort 1, and the other two are
        // renumbered to 3 and 2 without any gap.
        Assert.Equal(new[] { ("Home", 3), ("Menu", 2), ("News", 1) }, (await TopLevelAsync(user)).Select(x => (x.Title, x.Sort)));
        // The other store's top-level entry keeps Sort 7, so renumbering touches only the mover's
        // own store.
        Assert.Equal(7, Assert.Single(await TopLevelAsync(otherUser)).Sort);
    }

    [Fact]
    public async Task MovingAnotherStoresEntryIsRefused()
    {
        var (_, user) = await SeedStoreUserAsync();
        var (_, otherUser) = await SeedStoreUserAsync();
        var home = await CreateAsync(user, "Home", 1);
        var theirs = await CreateAsync(otherUser, "Theirs", 1);

        // Trying to move another store's entry under the caller's own Home is refused with 400.
        var notMine = await host.Client(user).PutAsJsonAsync($"/api/app/navigations-store/{theirs.Id}/parent-id", new { parentId = home.Id, index = 0 });
        Assert.Equal(HttpStatusCode.BadRequest, notMine.StatusCode);
        // The refused move leaves the other store's entry at the top level.
        Assert.Null(Assert.Single(await TopLevelAsync(otherUser)).ParentId);
    }
}
