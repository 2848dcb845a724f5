/*
 * Tests for store administration over HTTP: stores created, paged and updated by an admin; a user
 * applying for and editing their own store; store users and their review; invite codes; and store
 * top details. Every test in the class works in the one static Channel and acts as the one static
 * Admin id. Categories, users and stores are seeded per test, either straight through repositories
 * or through the admin create endpoint. Because stores from other tests share the channel, page
 * queries narrow by keyword and category, and counts are checked with "at least" where the table
 * is shared.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using SiteCategories = QuaviNia.XTime.Site.Site.Categories;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Admin stores, the caller's own store, store users and store top details over HTTP.</summary>
public class StoresTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// Generated once and shared by every test in the class, so all admin calls act as the same
    /// user.
    /// </summary>
    private static readonly Guid Admin = Guid.NewGuid();
    /// <summary>
    /// The one channel under which every category and store in these tests is created.
    /// </summary>
    private static readonly Guid Channel = Guid.NewGuid();

    /// <summary>
    /// Builds the JSON body used for both the admin and the owner create and update calls. The name
    /// fills code, name and description ("Lotus" gives "Lotus text"), and the tests read those
    /// values back. Optional arguments set the cert status and the virtual view count.
    /// </summary>
    private static object StoreInput(string name, Guid[] categories, int principalCertStatus = 0, int virtualViews = 0) => new
    {
        channelId = Channel, code = name, name, status = 1, principalType = 1, principalCertStatus, principalName = "Li",
        seoTitle = "T", seoKeywords = "K", seoDescription = "D", virtualViewCount = virtualViews, sort = 3,
        phone = new[] { new { Name = "Desk", Phone = "0571" } },
        businessHours = new { Weekdays = new[] { 1, 2 }, StartTime = "09:00", EndTime = "21:00" },
        categories, description = name + " text", description3 = "d3"
    };

    private async Task<Guid[]> SeedCategoriesAsync(params string[] titles)
    {
        // Each title gets a fresh id. The ids are paired with titles by index and returned in the
        // same order.
        var ids = titles.Select(_ => Guid.NewGuid()).ToArray();
        await host.InScopeAsync(async sp =>
        {
            var repository = sp.GetRequiredService<IRepository<SiteCategories, Guid>>();
            for (var i = 0; i < ids.Length; i++) await repository.InsertAsync(new SiteCategories(ids[i], Channel, titles[i], i), autoSave: true);
        });
        return ids;
    }

    private async Task<Guid> SeedUserAsync(string phone)
    {
        var id = Guid.NewGuid();
        await host.InScopeAsync(async sp =>
        {
            var user = new IdentityUser(id, "u" + id.ToString("N"), id.ToString("N") + "@x.test");
            // The phone is stored as confirmed, and the store-user page later filters on it.
            user.SetPhoneNumber(phone, true);
            await sp.GetRequiredService<IIdentityUserRepository>().InsertAsync(user, autoSave: true);
        });
        return id;
    }

    private async Task<Guid> CreateStoreAsync(object input)
    {
        var response = await host.Client(Admin).PostAsJsonAsync("/api/app/stores-admin", input);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The new store's id is read from the "id" property of the JSON answer.
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetGuid();
    }

    private async Task<JsonElement> GetJsonAsync(HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    private static async Task<string> ErrorMessageAsync(HttpResponseMessage response, HttpStatusCode status)
    {
        Assert.Equal(status, response.StatusCode);
        // Asserts the expected status first, then returns the error message from the body.
        return (await response.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Message;
    }

    [Fact]
    public async Task AdminCreatesStoreAndGetsItWithInfosAndSiteCategoryTitles()
    {
        var categories = await SeedCategoriesAsync("Massage", "Spa");
        var id = await CreateStoreAsync(StoreInput("Lotus", categories));

        var store = await GetJsonAsync(host.Client(Admin), $"/api/app/stores-admin/{id}");
        Assert.Equal("Lotus text", store.GetProperty("description").GetString());
        Assert.Equal("d3", store.GetProperty("description3").GetString());
        Assert.Equal("0571", store.GetProperty("phone")[0].GetProperty("phone").GetString());
        // Category titles are sorted before comparison, so the assertion does not depend on the
        // order the API returns them in.
        Assert.Equal(new[] { "Massage", "Spa" }, store.GetProperty("categories").EnumerateArray().Select(c => c.GetProperty("title").GetString()).Order());

        var missing = await host.Client(Admin).GetAsync($"/api/app/stores-admin/{Guid.NewGuid()}");
        // An unknown store id gives BadRequest whose message contains "Data does not exist".
        Assert.Contains("Data does not exist", await ErrorMessageAsync(missing, HttpStatusCode.BadRequest));
    }

    [Fact]
    public async Task AdminPagesStoresByChannelKeywordAndCategory()
    {
        var categories = await SeedCategoriesAsync("Yoga");
        await CreateStoreAsync(StoreInput("PageOne", categories));
        await CreateStoreAsync(StoreInput("PageTwo", Array.Empty<Guid>()));

        // PageTwo has no category, so the category filter leaves only PageOne. The fresh category
        // also excludes stores created by other tests on the shared channel.
        var page = await GetJsonAsync(host.Client(Admin), $"/api/app/stores-admin/page?channelId={Channel}&keyword=Page&categoryId={categories[0]}");
        Assert.Equal(1, page.GetProperty("totalCount").GetInt32());
        Assert.Equal("PageOne", page.GetProperty("items")[0].GetProperty("name").GetString());
        // A channel with no stores gives a total of zero, even though the keyword matches.
        var otherChannel = await GetJsonAsync(host.Client(Admin), $"/api/app/stores-admin/page?channelId={Guid.NewGuid()}&keyword=Page");
        Assert.Equal(0, otherChannel.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task AdminUpdatesStoreImagesAndFlagsOnTheirOwnRoutes()
    {
        var categories = await SeedCategoriesAsync("Old", "New");
        var id = await CreateStoreAsync(StoreInput("Before", new[] { categories[0] }));
        var client = host.Client(Admin);

        // The full update replaces the category list, so only "New" is left at the end.
        var update = await client.PutAsJsonAsync($"/api/app/stores-admin/{id}", StoreInput("After", new[] { categories[1] }));
        Assert.Equal(HttpStatusCode.OK, update.StatusCode);
        // Images are set through query parameters on their own route, with no body.
        var images = await client.PutAsync($"/api/app/stores-admin/{id}/images?thumb=/t2.png&image=/i2.png", null);
        Assert.Equal(HttpStatusCode.OK, images.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/app/stores-admin/{id}/is-hot", new { isHot = true })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/app/stores-admin/{id}/is-top", new { isTop = true })).StatusCode);

        var store = await GetJsonAsync(client, $"/api/app/stores-admin/{id}");
        Assert.Equal("After", store.GetProperty("name").GetString());
        Assert.Equal("After text", store.GetProperty("description").GetString());
        Assert.Equal("/t2.png", store.GetProperty("thumb").GetString());
        Assert.Equal("/i2.png", store.GetProperty("image").GetString());
        Assert.True(store.GetProperty("isHot").GetBoolean());
        Assert.True(store.GetProperty("isTop").GetBoolean());
        Assert.Equal("New", Assert.Single(store.GetProperty("categories").EnumerateArray()).GetProperty("title").GetString());

        var missing = await client.PutAsJsonAsync($"/api/app/stores-admin/{Guid.NewGuid()}/is-top", new { isTop = true });
        // Setting a flag on an unknown store fails with a message that mentions "store".
        Assert.Contains("store", await ErrorMessageAsync(missing, HttpStatusCode.BadRequest));
    }

    [Fact]
    public async Task ApplicantSeesTheStoreOnlyAfterReviewAndCannotApplyTwice()
    {
        var owner = await SeedUserAsync("13900000001");
        var client = host.Client(owner);
        // The applicant asks for principalCertStatus 1. The answer shows 0 for status and cert
        // status and false for isTop, so the applicant's input does not set those fields.
        var apply = await client.PostAsJsonAsync("/api/app/stores-store", StoreInput("Applied", Array.Empty<Guid>(), principalCertStatus: 1));
        var created = await apply.Content.ReadFromJsonAsync<JsonElement>();
        var storeId = created.GetProperty("id").GetGuid();
        Assert.Equal(0, created.GetProperty("status").GetInt32());
        Assert.Equal(0, created.GetProperty("principalCertStatus").GetInt32());
        Assert.False(created.GetProperty("isTop").GetBoolean());

        // Before review, the applicant's own-store call answers OK with a null name.
        Assert.Equal(JsonValueKind.Null, (await GetJsonAsync(client, "/api/app/stores-store")).GetProperty("name").ValueKind);
        // Once the admin reviews the applicant into the store with status 1, the store's name
        // becomes visible to them.
        var review = await host.Client(Admin).PostAsJsonAsync($"/api/app/store-users-admin/{owner}/review", new { storeId, status = 1 });
        Assert.Equal(HttpStatusCode.OK, review.StatusCode);

        Assert.Equal("Applied", (await GetJsonAsync(client, "/api/app/stores-store")).GetProperty("name").GetString());
        var again = await client.PostAsJsonAsync("/api/app/stores-store", StoreInput("Again", Array.Empty<Guid>()));
        // A second application by the same user is refused with BadRequest and exactly this
        // message.
        Assert.Equal("不能重复入驻", await ErrorMessageAsync(again, HttpStatusCode.BadRequest));
    }

    [Fact]
    public async Task OwnerUpdatesPrincipalUntilCertifiedAndKeepsAdminFields()
    {
        var owner = await SeedUserAsync("13900000002");
        // The admin creates the store with cert status 2 and 50 virtual views. The owner is then
        // attached straight through the manager, already passed.
        var storeId = await CreateStoreAsync(StoreInput("Owned", Array.Empty<Guid>(), principalCertStatus: 2, virtualViews: 50));
        await host.InScopeAsync(async sp => await sp.GetRequiredService<QuaviNia.XTime.Store.Store.Manager.StoreUsersManager>()
            .CreateAsync(owner, storeId, "Owner", "001", null, QuaviNia.XTime.Store.Enum.Store.UserStatus.Pass));
        var client = host.Client(owner);

        // The owner's update tries to change status, isTop and virtualViewCount as well. The
        // answer keeps the admin's status 1, isTop false and the 50 views, so only the name and
        // principal fields take effect.
        var update = await client.PutAsJsonAsync("/api/app/stores-store", new { name = "Renamed", principalName = "Wang", status = 0, isTop = true, virtualViewCount = 0 });
        var store = await update.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("Renamed", store.GetProperty("name").GetString());
        Assert.Equal("Wang", store.GetProperty("principalName").GetString());
        Assert.Equal(1, store.GetProperty("status").GetInt32());
        Assert.False(store.GetProperty("isTop").GetBoolean());
        Assert.Equal(50, store.GetProperty("virtualViewCount").GetInt32());

        // The admin sets cert status 1, after which the owner's next edit is refused with this
        // message.
        await host.Client(Admin).PutAsJsonAsync($"/api/app/stores-admin/{storeId}", StoreInput("Certified", Array.Empty<Guid>(), principalCertStatus: 1));
        var refused = await client.PutAsJsonAsync("/api/app/stores-store", new { name = "Late" });
        Assert.Equal("已实名认证不能修改", await ErrorMessageAsync(refused, HttpStatusCode.BadRequest));
        // A caller with no user row is refused with its own message.
        var stranger = await host.Client(Guid.NewGuid()).PutAsJsonAsync("/api/app/stores-store", new { name = "X" });
        Assert.Equal("用户不存在", await ErrorMessageAsync(stranger, HttpStatusCode.BadRequest));
    }

    [Fact]
    public async Task AdminPagesGetsAndReviewsStoreUsersWithOrganizationUnits()
    {
        var user = await SeedUserAsync("13700000003");
        var unit = Guid.NewGuid();
        // The organization unit is inserted directly so the review call can assign it.
        await host.InScopeAsync(async sp => await sp.GetRequiredService<IRepository<OrganizationUnit, Guid>>().InsertAsync(new OrganizationUnit(unit, "Desk"), autoSave: true));
        var storeId = await CreateStoreAsync(StoreInput("Staffed", Array.Empty<Guid>()));
        await host.InScopeAsync(async sp => await sp.GetRequiredService<QuaviNia.XTime.Store.Store.Manager.StoreUsersManager>()
            .CreateAsync(user, storeId, "Ann", "007", "555", QuaviNia.XTime.Store.Enum.Store.UserStatus.PendingReview));
        var client = host.Client(Admin);

        // The user was added as PendingReview. The filters on store, phone and status=0 return
        // exactly this user.
        var page = await GetJsonAsync(client, $"/api/app/store-users-admin/page?storeId={storeId}&phoneNumber=13700000003&status=0");
        Assert.Equal(user, Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("id").GetGuid());

        // The review passes the user with status 1 and assigns the seeded unit. The single-user
        // GET then lists that unit.
        var review = await client.PostAsJsonAsync($"/api/app/store-users-admin/{user}/review", new { storeId, status = 1, organizations = new[] { unit } });
        Assert.Equal(1, (await review.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("status").GetInt32());
        var one = await GetJsonAsync(client, $"/api/app/store-users-admin/{user}?storeId={storeId}");
        Assert.Equal("13700000003", one.GetProperty("user").GetProperty("phoneNumber").GetString());
        Assert.Equal(unit, Assert.Single(one.GetProperty("organizationUnits").EnumerateArray()).GetGuid());

        // After review, the user's own current-user call returns the store and their identity.
        var current = await GetJsonAsync(host.Client(user), "/api/app/store-users-admin/current-user");
        Assert.Equal("Staffed", current.GetProperty("store").GetProperty("name").GetString());
        Assert.Equal(user, current.GetProperty("user").GetProperty("id").GetGuid());

        var stranger = await client.PostAsJsonAsync($"/api/app/store-users-admin/{Guid.NewGuid()}/review", new { storeId, status = 1 });
        // Reviewing an id that is not in the store fails with a message saying so.
        Assert.Contains("not in the store", await ErrorMessageAsync(stranger, HttpStatusCode.BadRequest));
        // A caller with no store membership gets BadRequest from current-user.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client(Guid.NewGuid()).GetAsync("/api/app/store-users-admin/current-user")).StatusCode);
    }

    [Fact]
    public async Task AdminCreatesStoreInviteCode()
    {
        var storeId = await CreateStoreAsync(StoreInput("Invite", Array.Empty<Guid>()));
        var response = await host.Client(Admin).PostAsync($"/api/app/store-users-admin/store-invite-code?storeId={storeId}", null);
        var code = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetString();
        Assert.False(string.IsNullOrEmpty(code));
        await host.InScopeAsync(async sp =>
        {
            // The code is stored as a MysteryCodes row whose Config holds the store id and whose
            // UserId is the admin who asked for it.
            var stored = await sp.GetRequiredService<IRepository<QuaviNia.XTime.Site.Common.MysteryCodes, Guid>>().FirstOrDefaultAsync(x => x.Code == code);
            Assert.Contains(storeId.ToString(), stored.Config);
            Assert.Equal(Admin, stored.UserId);
        });

        var unknown = await host.Client(Admin).PostAsync($"/api/app/store-users-admin/store-invite-code?storeId={Guid.NewGuid()}", null);
        // An unknown store id is refused, and the message mentions "store".
        Assert.Contains("store", await ErrorMessageAsync(unknown, HttpStatusCode.BadRequest));
    }

    [Fact]
    public async Task StoreTopDetailsCrudIsKeyedByStore()
    {
        // No store row is created. The top details are keyed only by this id.
        var storeId = Guid.NewGuid();
        var client = host.Client(Admin);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/app/store-top-details", new { storeId, isPublished = true, details = "{\"a\":1}" })).StatusCode);
        Assert.Equal("{\"a\":1}", (await GetJsonAsync(client, $"/api/app/store-top-details/{storeId}")).GetProperty("details").GetString());
        // Checked as "at least one", because other tests' rows may also be present in the shared
        // host.
        Assert.True((await GetJsonAsync(client, "/api/app/store-top-details?maxResultCount=50")).GetProperty("totalCount").GetInt32() >= 1);

        var update = await client.PutAsJsonAsync($"/api/app/store-top-details/{storeId}", new { isPublished = false, details = "{}" });
        Assert.False((await update.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("isPublished").GetBoolean());
        // A client with no user is refused with Unauthorized.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.Client().GetAsync($"/api/app/store-top-details/{storeId}")).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/app/store-top-details/{storeId}")).StatusCode);
        // After the delete, the GET by store id returns NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/app/store-top-details/{storeId}")).StatusCode);
    }

    [Fact]
    public async Task ServicesWithoutMethodsAreRegistered()
    {
        // The scope callback must return a Task, so it returns CompletedTask. GetRequiredService
        // throws on the first type with no registration, which fails the test.
        await host.InScopeAsync(sp =>
        {
            foreach (var type in new[] { typeof(IStoresAppService), typeof(IStoreInfosAppService), typeof(IStoreAttributesAppService), typeof(IStoreBankCardsAppService), typeof(IAttributesAppService) })
                Assert.NotNull(sp.GetRequiredService(type));
            return Task.CompletedTask;
        });
    }
}
