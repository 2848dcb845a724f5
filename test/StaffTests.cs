/*
 * Exercises the staff APIs on three routes (admin, store side and public) and the public personage
 * pages, all over HTTP against one shared HostFixture. Plain seed data goes straight into
 * repositories inside a container scope switched to the test's tenant. Staff rows are created
 * through the admin API, so the same service code that later answers the queries also writes them.
 * Store-side calls name the caller with the X-User-Id header, and the store is resolved from a
 * Users row seeded for that user. Fresh GUIDs for stores and tenants keep the tests apart in the
 * shared database.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Personage.Person;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.User;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using SiteCategories = QuaviNia.XTime.Site.Site.Categories;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Staff (admin, store, public) and the public personage pages.</summary>
public class StaffTests(HostFixture host) : IClassFixture<HostFixture>
{
    private const string Admin = "/api/app/staff-infos-admin";
    private const string StoreSide = "/api/app/staff-infos-store";
    private const string Public = "/api/app/staff-infos-public";

    /// <summary>
    /// Change switches the current tenant only while seed runs, so rows inserted by seed are
    /// written under tenantId. Disposing the using block switches the tenant back before the scope
    /// ends.
    /// </summary>
    private Task SeedAsync(Guid tenantId, Func<IServiceProvider, Task> seed) => host.InScopeAsync(async sp =>
    {
        using (sp.GetRequiredService<ICurrentTenant>().Change(tenantId)) await seed(sp);
    });

    /// <summary>A store in the tenant and a store user of it (the caller of the store side).</summary>
    private async Task<(Guid Store, Guid User)> StoreWithUserAsync(Guid tenantId)
    {
        // Both ids are chosen up front: the store id to link the Users row, and the user id so the
        // test can later send it as X-User-Id.
        var (store, user) = (Guid.NewGuid(), Guid.NewGuid());
        await SeedAsync(tenantId, async sp =>
        {
            // autoSave: true writes each row at once, so it is already stored when the HTTP
            // requests that follow run outside this scope.
            await sp.GetRequiredService<IStoresRepository>().InsertAsync(new Stores(store, Guid.Empty, "S", "Store " + store), autoSave: true);
            await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
                new Users(Guid.NewGuid(), user, store, "Owner", "1", "138", UserStatus.Pass, DateTime.Now) { IsStore = true }, autoSave: true);
        });
        return (store, user);
    }

    /// <summary>
    /// Fails the test on any status other than 200 before parsing. A refused call then shows as a
    /// status mismatch rather than as a JSON parse error.
    /// </summary>
    private static async Task<JsonNode> ReadAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(await response.Content.ReadAsStringAsync());
    }

    private static async Task<Guid> AdminInsertAsync(HttpClient client, Guid store, string name, bool isShow = true, Guid? userId = null, Guid? personageId = null)
    {
        // Creates the row through the admin route and returns the id read from the 200 answer.
        // Every row made here has position "Therapist" and sort 1; userId and personageId are sent
        // only when given.
        var created = await ReadAsync(await client.PostAsJsonAsync(Admin, new { storeId = store, name, position = "Therapist", sort = 1, isShow, userId, personageId }));
        return created["id"]!.GetValue<Guid>();
    }

    [Fact]
    public async Task AdminInsertGetUpdateDelete()
    {
        // The admin route is called anonymously and with no tenant header.
        var client = host.Client();
        var store = Guid.NewGuid();
        var id = await AdminInsertAsync(client, store, "Li Na");
        Assert.Equal("Li Na", (await ReadAsync(await client.GetAsync($"{Admin}/{id}")))["name"]!.GetValue<string>());

        var updated = await ReadAsync(await client.PutAsJsonAsync($"{Admin}/{id}", new { storeId = store, name = "Li Na", position = "Senior", sort = 2, isShow = false }));
        Assert.Equal("Senior", updated["position"]!.GetValue<string>());
        Assert.False((await ReadAsync(await client.GetAsync($"{Admin}/{id}")))["isShow"]!.GetValue<bool>());

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"{Admin}/{id}")).StatusCode);
        // After the delete, a get of the same id answers 400, not 404. The other staff routes
        // below also answer 400 for a missing row.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"{Admin}/{id}")).StatusCode);
    }

    [Fact]
    public async Task AdminPageFiltersByStoreShownAndKeyword()
    {
        var client = host.Client();
        var store = Guid.NewGuid();
        await AdminInsertAsync(client, store, "Zhao Min");
        await AdminInsertAsync(client, store, "Zhao Lei", isShow: false);
        await AdminInsertAsync(client, store, "Qian Yu");
        await AdminInsertAsync(client, Guid.NewGuid(), "Zhao Other");

        // Only "Zhao Min" meets all three filters. "Zhao Lei" is hidden, "Qian Yu" lacks the
        // keyword and "Zhao Other" is in another store.
        var page = await ReadAsync(await client.GetAsync($"{Admin}/page?StoreId={store}&IsShow=true&Keyword=Zhao"));
        Assert.Equal(1, page["totalCount"]!.GetValue<int>());
        Assert.Equal("Zhao Min", page["items"]![0]!["name"]!.GetValue<string>());

        // Without IsShow, the store has 3 rows. With PageSize 2, page 2 holds what is left: 3 − 2
        // = 1 row. This shows PageIndex counts from 1.
        var second = await ReadAsync(await client.GetAsync($"{Admin}/page?StoreId={store}&PageIndex=2&PageSize=2"));
        Assert.Equal(3, second["totalCount"]!.GetValue<int>());
        Assert.Single(second["items"]!.AsArray());
    }

    [Fact]
    public async Task AdminUpdateWithAnotherStoreIsRefused()
    {
        var client = host.Client();
        var id = await AdminInsertAsync(client, Guid.NewGuid(), "Sun Li");
        // The update names a different storeId. It answers 400 and the stored name stays "Sun Li",
        // so an update cannot move a staff row to another store.
        var response = await client.PutAsJsonAsync($"{Admin}/{id}", new { storeId = Guid.NewGuid(), name = "Moved" });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Sun Li", (await ReadAsync(await client.GetAsync($"{Admin}/{id}")))["name"]!.GetValue<string>());
    }

    [Fact]
    public async Task StoreSideInsertGetPageUpdateDeleteInOwnStore()
    {
        var tenant = Guid.NewGuid();
        var (store, user) = await StoreWithUserAsync(tenant);
        var client = host.Client(user, tenant);

        // No storeId is sent. The store side fills it from the caller's Users row, which is why
        // the answer's storeId equals the seeded store.
        var created = await ReadAsync(await client.PostAsJsonAsync(StoreSide, new { name = "Wang Fang", position = "Nail artist", isShow = true }));
        Assert.Equal(store, created["storeId"]!.GetValue<Guid>());
        var id = created["id"]!.GetValue<Guid>();

        Assert.Equal("Wang Fang", (await ReadAsync(await client.GetAsync($"{StoreSide}/{id}")))["name"]!.GetValue<string>());
        var page = await ReadAsync(await client.GetAsync($"{StoreSide}/page?IsShow=true"));
        Assert.Equal(id, Assert.Single(page["items"]!.AsArray())!["id"]!.GetValue<Guid>());

        // This update also omits storeId, and the row keeps the caller's store.
        var updated = await ReadAsync(await client.PutAsJsonAsync($"{StoreSide}/{id}", new { name = "Wang Fang", position = "Head", sort = 5, isShow = true }));
        Assert.Equal("Head", updated["position"]!.GetValue<string>());
        Assert.Equal(store, updated["storeId"]!.GetValue<Guid>());

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"{StoreSide}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"{StoreSide}/{id}")).StatusCode);
    }

    [Fact]
    public async Task StoreSideReachesOnlyTheCallersStore()
    {
        var tenant = Guid.NewGuid();
        // Two stores in one tenant. The staff row belongs to store A, and the user of the second
        // store tries to reach it.
        var (storeA, _) = await StoreWithUserAsync(tenant);
        var (_, userB) = await StoreWithUserAsync(tenant);
        // An anonymous admin call carrying the tenant header creates the row, so it sits in the
        // same tenant as user B's store.
        var other = await AdminInsertAsync(host.Client(null, tenant), storeA, "Of store A");
        var client = host.Client(userB, tenant);

        // Get, update and delete of store A's row all answer 400 for user B, and B's page counts
        // 0. These are the same answers a missing row gets.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"{StoreSide}/{other}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"{StoreSide}/{other}", new { name = "Taken" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"{StoreSide}/{other}")).StatusCode);
        Assert.Equal(0, (await ReadAsync(await client.GetAsync($"{StoreSide}/page")))["totalCount"]!.GetValue<int>());
        // The admin route still reads the row with its name unchanged, so the refused update and
        // delete left it in place.
        Assert.Equal("Of store A", (await ReadAsync(await host.Client(null, tenant).GetAsync($"{Admin}/{other}")))["name"]!.GetValue<string>());

        // A user id with no Users row in the tenant resolves to no store, so creating on the store
        // side answers 400.
        var noStore = host.Client(Guid.NewGuid(), tenant);
        Assert.Equal(HttpStatusCode.BadRequest, (await noStore.PostAsJsonAsync(StoreSide, new { name = "Nobody's" })).StatusCode);
    }

    [Fact]
    public async Task PublicGetAndPageShowsOnlyShownStaff()
    {
        var client = host.Client();
        var store = Guid.NewGuid();
        var shown = await AdminInsertAsync(client, store, "Shown");
        var hidden = await AdminInsertAsync(client, store, "Hidden", isShow: false);

        // The public page lists only the shown row, yet a direct get by id still returns the
        // hidden one. Only an id with no row at all answers 400.
        var page = await ReadAsync(await client.GetAsync($"{Public}/page?StoreId={store}"));
        Assert.Equal(shown, Assert.Single(page["items"]!.AsArray())!["id"]!.GetValue<Guid>());
        Assert.Equal("Hidden", (await ReadAsync(await client.GetAsync($"{Public}/{hidden}")))["name"]!.GetValue<string>());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"{Public}/{Guid.NewGuid()}")).StatusCode);
    }

    /// <summary>The published highlight details, with nested values.</summary>
    private const string PublishedDetails = "{\"Title\":\"Ten years\",\"Tags\":[\"a\",\"b\"],\"Intro\":{\"Text\":\"hi\"}}";

    /// <summary>
    /// A personage in the tenant, shown by a staff user of a store, with a home category, a
    /// speciality and a published and an unpublished detail row; and an unpublished personage.
    /// </summary>
    private async Task<(Guid Store, Guid Personage)> PersonageAsync(Guid tenant)
    {
        // The store user made here is not linked to the personage. It only provides a store to
        // attach the staff rows to.
        var (store, _) = await StoreWithUserAsync(tenant);
        var (personage, staffUser, category, special) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // Two staff rows in the same store point to one personage, one with a staff user id and
        // one without. The pages below must still list that personage once.
        await AdminInsertAsync(host.Client(null, tenant), store, "Zhang Wei", userId: staffUser, personageId: personage);
        await AdminInsertAsync(host.Client(null, tenant), store, "Zhang Wei (evenings)", personageId: personage);
        await SeedAsync(tenant, async sp =>
        {
            // Of the two personages, only this one has phone ending 0001, FeatureOption.是, staff
            // rows, a category, a speciality and detail rows. "Draft" has none of them.
            await sp.GetRequiredService<IPersonagesRepository>().InsertAsync(new Personages(personage, "Zhang Wei", "13800000001", 1, FeatureOption.是), autoSave: true);
            await sp.GetRequiredService<IPersonagesRepository>().InsertAsync(new Personages(Guid.NewGuid(), "Draft", "13900000002", 2, FeatureOption.否), autoSave: true);
            // The staff user's Users row is in the same store and carries PersonageId, linking
            // that user to the personage.
            await sp.GetRequiredService<IStoreUsersRepository>().InsertAsync(
                new Users(Guid.NewGuid(), staffUser, store, "Zhang", "2", "138", UserStatus.Pass, DateTime.Now) { PersonageId = personage }, autoSave: true);
            // The category is titled "Massage", and that title is what the personage page reports
            // under categories.
            await sp.GetRequiredService<IRepository<SiteCategories, Guid>>().InsertAsync(new SiteCategories(category, Guid.Empty, "Massage", 0), autoSave: true);
            await sp.GetRequiredService<IPersonageCategoriesRepository>().InsertAsync(new PersonageCategories(Guid.NewGuid(), personage, category, 1, true), autoSave: true);
            await sp.GetRequiredService<ISpecialitiesRepository>().InsertAsync(new Specialities(special, "Tuina"), autoSave: true);
            await sp.GetRequiredService<IPersonageSpecialitiesRepository>().InsertAsync(new PersonageSpecialities(Guid.NewGuid(), personage, special), autoSave: true);
            var details = sp.GetRequiredService<IPersonageTopDetailsRepository>();
            // Two detail rows exist for one personage, and only the second is flagged true. The
            // special-column page must return that row's JSON, not the draft's.
            await details.InsertAsync(new PersonageTopDetails(Guid.NewGuid(), personage, false, "{\"Title\":\"Draft\"}"), autoSave: true);
            await details.InsertAsync(new PersonageTopDetails(Guid.NewGuid(), personage, true, PublishedDetails), autoSave: true);
        });
        return (store, personage);
    }

    [Fact]
    public async Task PersonagePageListsStoresCategoriesAndSpecialities()
    {
        var tenant = Guid.NewGuid();
        var (store, personage) = await PersonageAsync(tenant);
        var client = host.Client(null, tenant);

        // With IsOptio=true only Zhang Wei is listed. Its stores, categories and specialities must
        // each hold exactly one entry, although two staff rows point to it.
        var page = await ReadAsync(await client.GetAsync("/api/app/personages-public/page?IsOptio=true"));
        var item = Assert.Single(page["items"]!.AsArray())!;
        Assert.Equal(personage, item["id"]!.GetValue<Guid>());
        Assert.Equal(store, Assert.Single(item["stores"]!.AsArray())!["id"]!.GetValue<Guid>());
        Assert.Equal("Massage", Assert.Single(item["categories"]!.AsArray())!["title"]!.GetValue<string>());
        Assert.Equal("Tuina", Assert.Single(item["specialities"]!.AsArray())!["title"]!.GetValue<string>());

        // Without filters, both personages of the tenant count (2). With StoreId and keyword 0001,
        // only Zhang Wei counts (1). A client with no tenant header sees none (0) of the rows
        // seeded under this tenant.
        Assert.Equal(2, (await ReadAsync(await client.GetAsync("/api/app/personages-public/page")))["totalCount"]!.GetValue<int>());
        Assert.Equal(1, (await ReadAsync(await client.GetAsync($"/api/app/personages-public/page?StoreId={store}&Keyword=0001")))["totalCount"]!.GetValue<int>());
        Assert.Equal(0, (await ReadAsync(await host.Client().GetAsync("/api/app/personages-public/page")))["totalCount"]!.GetValue<int>());
    }

    [Fact]
    public async Task SpecialColumnPageAddsThePublishedDetails()
    {
        var tenant = Guid.NewGuid();
        var (store, personage) = await PersonageAsync(tenant);

        // With Type=1 only Zhang Wei is listed. Its details come back as parsed JSON, not as an
        // escaped string.
        var page = await ReadAsync(await host.Client(null, tenant).GetAsync("/api/app/personages-public/special-column-page?Type=1"));
        var item = Assert.Single(page["items"]!.AsArray())!;
        Assert.Equal(personage, item["id"]!.GetValue<Guid>());
        // The comparison is on serialised text, so keys, order and nesting of the stored string
        // must survive the round trip unchanged.
        Assert.Equal(PublishedDetails, item["details"]!.ToJsonString());
        Assert.Single(item["stores"]!.AsArray());
        page = await ReadAsync(await host.Client(null, tenant).GetAsync($"/api/app/personages-public/special-column-page?StoreId={store}"));
        Assert.Equal(personage, Assert.Single(page["items"]!.AsArray())!["id"]!.GetValue<Guid>()); // two staff records, one personage
    }
}
