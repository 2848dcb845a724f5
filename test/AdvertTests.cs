/*
 * Drives the store advert endpoints over HTTP on a host shared by the whole class. Each test seeds
 * its own store user straight through the store users repository and then calls as that user with
 * host.Client(user), so rows from other tests and other stores are kept apart by store. The checks
 * follow create, get, update, page and delete, then refusal of another store's advert, then the
 * anonymous public page, then advert spaces paged by client and site. Checks of stored rows after
 * HTTP calls use repositories resolved inside host.InScopeAsync.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Site.Advert;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Store adverts (site adverts linked to the caller's store), the public advert page and advert spaces.</summary>
public class AdvertTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// Holds only the advert fields the tests read. ReadFromJsonAsync uses web defaults, which
    /// match names without regard to case, so the camelCase JSON fills these properties.
    /// </summary>
    private record Advert(Guid Id, string Name, string PositionName, string Title, int SequenceNumber);
    private record Page<T>(int TotalCount, List<T> Items);
    private record Space(Guid Id, string AdvertSpaceName);

    /// <summary>A user who works for a new store.</summary>
    private async Task<Guid> SeedStoreUserAsync()
    {
        // The third Users argument is a fresh store id, so each call creates a new store with one
        // passed staff member.
        var user = Guid.NewGuid();
        await host.InScopeAsync(async sp => await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
            new Users(Guid.NewGuid(), user, Guid.NewGuid(), "Staff", "1", null, UserStatus.Pass, DateTime.Now), autoSave: true));
        return user;
    }

    private async Task<Advert> CreateAsync(Guid user, string name, string position, int sequence)
    {
        // The request carries no store id. The server has to link the advert to the caller's own
        // store, and the title is set to the name.
        var response = await host.Client(user).PostAsJsonAsync("/api/app/adverts-store", new { name, positionName = position, title = name, sequenceNumber = sequence });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<Advert>();
    }

    [Fact]
    public async Task StoreCreatesGetsUpdatesPagesAndDeletesItsAdverts()
    {
        var user = await SeedStoreUserAsync();
        var client = host.Client(user);
        var sale = await CreateAsync(user, "Spring sale", "home top", 1);
        var menu = await CreateAsync(user, "New menu", "home side", 2);
        // An advert of a second store with a higher sequence number; the paging checks below prove
        // it never shows up in this store's pages.
        await CreateAsync(await SeedStoreUserAsync(), "Other store", "home top", 3);

        Assert.Equal("Spring sale", (await client.GetFromJsonAsync<Advert>($"/api/app/adverts-store/{sale.Id}")).Name);

        var updated = await client.PutAsJsonAsync($"/api/app/adverts-store/{sale.Id}", new { name = "Summer sale", positionName = "home top", title = "Sale" });
        Assert.Equal("Summer sale", (await updated.Content.ReadFromJsonAsync<Advert>()).Name);

        var page = await client.GetFromJsonAsync<Page<Advert>>("/api/app/adverts-store/page");
        // With no Sorting given, the expected order is the two ids ordered descending by their
        // upper-case string form, compared ordinally.
        Assert.Equal(new[] { menu.Id, sale.Id }.OrderByDescending(x => x.ToString().ToUpperInvariant(), StringComparer.Ordinal), page.Items.Select(x => x.Id));
        // PositionName=top matches "home top" but not "home side", so the filter matches part of
        // the position name.
        page = await client.GetFromJsonAsync<Page<Advert>>("/api/app/adverts-store/page?PositionName=top&Sorting=SequenceNumber%20desc");
        Assert.Equal(sale.Id, Assert.Single(page.Items).Id);
        page = await client.GetFromJsonAsync<Page<Advert>>("/api/app/adverts-store/page?Sorting=SequenceNumber%20desc&MaxResultCount=1");
        // Sorted by SequenceNumber descending with one item per page, menu (2) comes ahead of
        // sale. TotalCount stays 2 because the other store's advert (3) is not counted.
        Assert.Equal((2, menu.Id), (page.TotalCount, Assert.Single(page.Items).Id));

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/app/adverts-store/{menu.Id}")).StatusCode);
        Assert.Equal(1, (await client.GetFromJsonAsync<Page<Advert>>("/api/app/adverts-store/page")).TotalCount);
        // Checks through the repository that the deleted row can no longer be found, not only that
        // it is missing from the page.
        await host.InScopeAsync(async sp => Assert.Null(await sp.GetRequiredService<Volo.Abp.Domain.Repositories.IRepository<Adverts, Guid>>().FindAsync(menu.Id)));
    }

    [Fact]
    public async Task AdvertOfAnotherStoreIsRefusedAndKept()
    {
        var other = await CreateAsync(await SeedStoreUserAsync(), "Theirs", "home top", 1);
        var client = host.Client(await SeedStoreUserAsync());

        // All three calls run in order before the loop starts, and each one must answer 400.
        foreach (var response in new[]
        {
            await client.GetAsync($"/api/app/adverts-store/{other.Id}"),
            await client.PutAsJsonAsync($"/api/app/adverts-store/{other.Id}", new { name = "Mine now" }),
            await client.DeleteAsync($"/api/app/adverts-store/{other.Id}"),
        })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
        // Reading the row afterwards shows that the refused PUT and DELETE left the name
        // unchanged.
        await host.InScopeAsync(async sp =>
            Assert.Equal("Theirs", (await sp.GetRequiredService<Volo.Abp.Domain.Repositories.IRepository<Adverts, Guid>>().GetAsync(other.Id)).Name));

        // A fresh user id has no store user row, so creating an advert fails with DataNotExists
        // instead of creating one.
        var stranger = await host.Client(Guid.NewGuid()).PostAsJsonAsync("/api/app/adverts-store", new { name = "No store" });
        Assert.Equal("XTime:DataNotExists", (await stranger.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Code);
    }

    [Fact]
    public async Task PublicPageListsLinkedAdvertsOnly()
    {
        var linked = await CreateAsync(await SeedStoreUserAsync(), "Linked", "home top", 1);
        // Inserted directly with no store link, so this advert must stay off the public page.
        await host.InScopeAsync(async sp => await sp.GetRequiredService<Volo.Abp.Domain.Repositories.IRepository<Adverts, Guid>>()
            .InsertAsync(new Adverts(Guid.NewGuid()) { Title = "Unlinked" }, autoSave: true));

        // An anonymous client. MaxResultCount=100 is there so the linked advert falls inside the
        // page even with adverts from other tests in the shared host.
        var page = await host.Client().GetFromJsonAsync<Page<Advert>>("/api/app/adverts-public/page?MaxResultCount=100");
        Assert.Contains(page.Items, x => x.Id == linked.Id && x.Title == "Linked");
        Assert.DoesNotContain(page.Items, x => x.Title == "Unlinked");
    }

    [Fact]
    public async Task AdvertSpacesPageByClientSiteAndKeywordNewestFirst()
    {
        // The fresh client and site ids mean only the spaces seeded here can match the filters.
        var (client, site) = (Guid.NewGuid(), Guid.NewGuid());
        await host.InScopeAsync(async sp =>
        {
            var spaces = sp.GetRequiredService<Volo.Abp.Domain.Repositories.IRepository<AdvertSpaces, Guid>>();
            await spaces.InsertAsync(new AdvertSpaces(Guid.NewGuid(), client, site, "Top banner"), autoSave: true);
            await spaces.InsertAsync(new AdvertSpaces(Guid.NewGuid(), client, site, "Side banner"), autoSave: true);
            await spaces.InsertAsync(new AdvertSpaces(Guid.NewGuid(), client, Guid.NewGuid(), "Other site"), autoSave: true);
        });
        var http = host.Client(await SeedStoreUserAsync());

        var page = await http.GetFromJsonAsync<Page<Space>>($"/api/app/advert-spaces-store/page?ApplicationClientId={client}&SiteId={site}");
        // Newest first: "Side banner" was inserted after "Top banner", so it comes first, and the
        // space of another site is left out.
        Assert.Equal(new[] { "Side banner", "Top banner" }, page.Items.Select(x => x.AdvertSpaceName));
        // Keyword=Top narrows the results to the one matching name, so PageSize=1 still returns
        // it.
        page = await http.GetFromJsonAsync<Page<Space>>($"/api/app/advert-spaces-store/page?ApplicationClientId={client}&SiteId={site}&Keyword=Top&PageSize=1");
        Assert.Equal("Top banner", Assert.Single(page.Items).AdvertSpaceName);
    }
}
