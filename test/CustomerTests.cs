/*
 * Exercises customer and store-manager registration, the current-customer view, the store-side
 * customer endpoints and WeChat sign-in through HTTP, with setup and checks done directly against
 * repositories and the distributed cache. Setup and reads go through InTenantAsync, so they land
 * in the same tenant the HTTP clients name. SMS codes are planted in the cache under the key the
 * registration endpoints read, and stores and staff links are inserted as rows. Customers are
 * created through the register-customer endpoint, so later steps see the roles, codes, inviter
 * links and store-customer rows it writes. Failures are checked by a 400 status plus the error
 * code in the body.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.User;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Customers, accounts and WeChat sign-in, through HTTP.</summary>
public class CustomerTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// An instance field, and xUnit builds a new instance of the class for each test. Every test
    /// therefore runs in its own fresh tenant and cannot see another test's users, codes or
    /// customers.
    /// </summary>
    private readonly Guid _tenant = Guid.NewGuid();

    /// <summary>
    /// Opens a scope and switches the current tenant to this test's tenant for the action. The
    /// using block restores the previous tenant when it ends, so repository and cache calls are
    /// filtered the same way as requests made with tenantId: _tenant.
    /// </summary>
    private Task InTenantAsync(Func<IServiceProvider, Task> action) => host.InScopeAsync(async sp =>
    {
        using (sp.GetRequiredService<ICurrentTenant>().Change(_tenant)) await action(sp);
    });

    /// <summary>A store of a new channel, saved as the stores module would.</summary>
    private async Task<Stores> StoreAsync()
    {
        // The store code is S plus a number below 100000. Each store gets a new channel id, and
        // the store-side endpoints find the caller's store from that channel.
        var store = new Stores(Guid.NewGuid(), Guid.NewGuid(), "S" + Random.Shared.Next(100000), "Shop");
        await InTenantAsync(sp => sp.GetRequiredService<IStoresRepository>().InsertAsync(store, autoSave: true));
        return store;
    }

    /// <summary>The SMS code for the phone, put into the cache as the SMS sender does.</summary>
    private Task SmsAsync(string phone, string code)
        => InTenantAsync(sp => sp.GetRequiredService<IDistributedCache<string>>().SetAsync($"Mobile_Verification_Code_{phone}", code));

    /// <summary>
    /// Gives 139 followed by eight digits from 10000000 to 99999998, since Next's upper bound is
    /// exclusive, for eleven characters in all.
    /// </summary>
    private static string Phone() => "139" + Random.Shared.Next(10000000, 99999999);

    private async Task<Guid> RegisterCustomerAsync(Guid storeId, string phone, string inviter = null)
    {
        // Plants code 2468 for the phone and then registers in the tenant with that code. The
        // inviter is optional and is sent as a code, not a user id; the method returns the id
        // field of the answer.
        await SmsAsync(phone, "2468");
        var response = await host.Client(tenantId: _tenant).PostAsJsonAsync("/api/app/account/register-customer",
            new { phone, password = "secret1", code = "2468", storeId, inviter });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetGuid();
    }

    /// <summary>
    /// Passing null as code checks that the error body carries no code at all, as the
    /// current-customer refusal does.
    /// </summary>
    private static async Task AssertErrorAsync(HttpResponseMessage response, string code)
    {
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal(code, (await response.Content.ReadFromJsonAsync<ErrorAnswer>()).Error.Code);
    }

    /// <summary>
    /// Collects the names of the roles assigned to a user. The user is loaded with details so its
    /// Roles collection is filled, then matched against every role by RoleId. The list is filled
    /// inside the scope, and ContinueWith hands it back once that work has finished.
    /// </summary>
    private Task<List<string>> RoleNamesAsync(Guid userId)
    {
        var names = new List<string>();
        return InTenantAsync(async sp =>
        {
            var user = (await sp.GetRequiredService<IIdentityUserRepository>().GetListAsync(includeDetails: true)).Single(u => u.Id == userId);
            var roles = await sp.GetRequiredService<IIdentityRoleRepository>().GetListAsync();
            names.AddRange(roles.Where(r => user.Roles.Any(ur => ur.RoleId == r.Id)).Select(r => r.Name));
        }).ContinueWith(_ => names);
    }

    /// <summary>A staff user linked (passed) to the store, as the store users module would.</summary>
    private async Task<Guid> StaffAsync(Stores store)
    {
        // Only a Users row with UserStatus.Pass is written, and no identity user is made. The id
        // serves as the caller's user id on the HTTP client.
        var staff = Guid.NewGuid();
        await InTenantAsync(sp => sp.GetRequiredService<IStoreUsersRepository>()
            .InsertAsync(new Users(Guid.NewGuid(), staff, store.Id, "Ann", "1", "1", UserStatus.Pass, DateTime.Now), autoSave: true));
        return staff;
    }

    [Fact]
    public async Task RegisterCustomerMakesUserRoleCodeInviterLinkAndCustomerRow()
    {
        var store = await StoreAsync();
        var inviterId = await RegisterCustomerAsync(store.Id, Phone());
        string inviterCode = null;
        // The first customer's own code is read back and used as the second customer's inviter, so
        // registration must resolve an inviter code to its user.
        await InTenantAsync(async sp => inviterCode = (await sp.GetRequiredService<IMysteryCodesRepository>().FirstAsync(c => c.UserId == inviterId)).Code);

        var phone = Phone();
        var id = await RegisterCustomerAsync(store.Id, phone, inviterCode);

        // The customer gets exactly one role, StoreCustomer.
        Assert.Equal(new[] { "StoreCustomer" }, await RoleNamesAsync(id));
        await InTenantAsync(async sp =>
        {
            var user = await sp.GetRequiredService<IIdentityUserRepository>().GetAsync(id);
            // The phone is stored as confirmed, and the user belongs to the test's tenant.
            Assert.Equal((phone, true, _tenant), (user.PhoneNumber, user.PhoneNumberConfirmed, user.TenantId.Value));
            Assert.True(sp.GetRequiredService<IdentityUserManager>().CheckPassword(user, "secret1"));
            // Registration writes a code of the new user's own, one relationship row naming the
            // inviter, and one store-customer row for the given store.
            Assert.True(await sp.GetRequiredService<IMysteryCodesRepository>().AnyAsync(c => c.UserId == id));
            Assert.Equal(inviterId, (await sp.GetRequiredService<IUserRelationshipsRepository>().GetListAsync(r => r.UserId == id)).Single().InviterId);
            Assert.Equal(store.Id, (await sp.GetRequiredService<IStoreCustomersRepository>().GetListAsync(c => c.UserId == id)).Single().StoreId);
        });
    }

    [Fact]
    public async Task RegisterCustomerRefusesBadInput()
    {
        var store = await StoreAsync();
        var phone = Phone();
        await SmsAsync(phone, "1357");
        var client = host.Client(tenantId: _tenant);
        // The phone and password stay the same each time; only the SMS code and the store vary.
        object Body(string code, Guid storeId) => new { phone, password = "secret1", code, storeId };

        // A wrong code, an unknown store and a request with no tenant are each refused with
        // ParameterValueError.
        await AssertErrorAsync(await client.PostAsJsonAsync("/api/app/account/register-customer", Body("9999", store.Id)), "XTime:ParameterValueError");
        await AssertErrorAsync(await client.PostAsJsonAsync("/api/app/account/register-customer", Body("1357", Guid.NewGuid())), "XTime:ParameterValueError");
        await AssertErrorAsync(await host.Client().PostAsJsonAsync("/api/app/account/register-customer", Body("1357", store.Id)), "XTime:ParameterValueError");
        // The code was sent in the tenant: another tenant's cache does not hold it.
        await AssertErrorAsync(await host.Client(tenantId: Guid.NewGuid()).PostAsJsonAsync("/api/app/account/register-customer", Body("1357", store.Id)), "XTime:ParameterValueError");

        // Code 1357 still works after the refused attempts above, so those attempts did not use it
        // up.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/app/account/register-customer", Body("1357", store.Id))).StatusCode);
        // Repeating the same registration with the same phone is refused with DataAlreadyExists.
        await AssertErrorAsync(await client.PostAsJsonAsync("/api/app/account/register-customer", Body("1357", store.Id)), "XTime:DataAlreadyExists");
    }

    [Fact]
    public async Task RegisterStoreManagerMakesUserWithManagerRole()
    {
        var phone = Phone();
        await SmsAsync(phone, "8642");
        var client = host.Client(tenantId: _tenant);
        // An anonymous type, so each with expression below copies it with one member changed.
        var body = new { phone, password = "secret1", code = "8642" };

        // Order matters here. The wrong-code attempt comes before the success, and both later
        // refusals happen once the user exists: a repeat gets UserAlreadyRegister, and a repeat
        // with an empty password gets DataNotExists.
        await AssertErrorAsync(await client.PostAsJsonAsync("/api/app/account-store/register-store-manager", body with { code = "1111" }), "XTime:VerificationCodeError");
        Assert.True((await client.PostAsJsonAsync("/api/app/account-store/register-store-manager", body)).IsSuccessStatusCode);
        await AssertErrorAsync(await client.PostAsJsonAsync("/api/app/account-store/register-store-manager", body), "XTime:UserAlreadyRegister");
        await AssertErrorAsync(await client.PostAsJsonAsync("/api/app/account-store/register-store-manager", body with { password = "" }), "XTime:DataNotExists");

        Guid id = default;
        await InTenantAsync(async sp => id = (await sp.GetRequiredService<IIdentityUserRepository>().GetListAsync(phoneNumber: phone)).Single().Id);
        // A registered manager holds exactly the StoreManager role.
        Assert.Equal(new[] { "StoreManager" }, await RoleNamesAsync(id));
    }

    [Fact]
    public async Task CurrentCustomerHasStoresAndOwnCode()
    {
        var store = await StoreAsync();
        var id = await RegisterCustomerAsync(store.Id, Phone());

        // Calls as the customer in the tenant, using the route as spelled, cumtomers.
        var answer = await host.Client(id, _tenant).GetFromJsonAsync<JsonElement>("/api/app/cumtomers/current-cumtomer");

        // The answer holds the user, the stores the user is a customer of (one here) and the
        // user's own code, eight characters long.
        Assert.Equal(id, answer.GetProperty("user").GetProperty("id").GetGuid());
        Assert.Equal(store.Id, Assert.Single(answer.GetProperty("stores").EnumerateArray().ToList()).GetProperty("id").GetGuid());
        Assert.Equal(8, answer.GetProperty("userCode").GetString().Length);
        // Without a user the call is refused with no error code.
        await AssertErrorAsync(await host.Client(tenantId: _tenant).GetAsync("/api/app/cumtomers/current-cumtomer"), null);
    }

    [Fact]
    public async Task StoreSideUpdatesPagesAndReadsItsCustomers()
    {
        var store = await StoreAsync();
        var inviter = await RegisterCustomerAsync(store.Id, Phone());
        string inviterCode = null;
        await InTenantAsync(async sp => inviterCode = (await sp.GetRequiredService<IMysteryCodesRepository>().FirstAsync(c => c.UserId == inviter)).Code);
        var phone = Phone();
        // Two customers of the same store, the second invited by the first. The store thus has two
        // customers, and the second one's inviter chain has one level.
        var customer = await RegisterCustomerAsync(store.Id, phone, inviterCode);
        // A staff client of this store; every store-side call names the store through its channel.
        var staff = host.Client(await StaffAsync(store), _tenant);
        var channel = store.ChannelId;

        // The userId goes in the query string, and the body carries the new name and number. The
        // answer echoes the stored customerNo.
        var updated = await (await staff.PutAsJsonAsync($"/api/app/store-customers-store?userId={customer}", new { channelId = channel, customerName = "Bo", customerNo = "C-7" }))
            .Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("C-7", updated.GetProperty("customerNo").GetString());

        // Filtering by CustomerName B plus the exact phone leaves one customer, the one just
        // renamed Bo.
        var page = await staff.GetFromJsonAsync<JsonElement>($"/api/app/store-customers-store/page?ChannelId={channel}&CustomerName=B&PhoneNumber={phone}");
        Assert.Equal(1, page.GetProperty("totalCount").GetInt32());
        Assert.Equal(customer, page.GetProperty("items")[0].GetProperty("id").GetGuid());
        // Unfiltered, the store has both customers: TotalCount is 2, and with PageSize 1, page 2
        // holds one item.
        var all = await staff.GetFromJsonAsync<JsonElement>($"/api/app/store-customers-store/page?ChannelId={channel}&PageSize=1&PageIndex=2");
        Assert.Equal((2, 1), (all.GetProperty("totalCount").GetInt32(), all.GetProperty("items").GetArrayLength()));

        // The single view carries the store, the user's phone number and the inviters, with the
        // direct inviter at layer 1.
        var one = await staff.GetFromJsonAsync<JsonElement>($"/api/app/store-customers-store?ChannelId={channel}&UserId={customer}");
        Assert.Equal((store.Id, phone), (one.GetProperty("store").GetProperty("id").GetGuid(), one.GetProperty("user").GetProperty("phoneNumber").GetString()));
        var invited = Assert.Single(one.GetProperty("inviters").EnumerateArray().ToList());
        Assert.Equal((inviter, 1), (invited.GetProperty("id").GetGuid(), invited.GetProperty("layer").GetInt32()));

        // A user who is not this store's customer is refused on both read and update with
        // UserNotStoreCustomer.
        await AssertErrorAsync(await staff.GetAsync($"/api/app/store-customers-store?ChannelId={channel}&UserId={Guid.NewGuid()}"), "XTime:UserNotStoreCustomer");
        await AssertErrorAsync(await staff.PutAsJsonAsync($"/api/app/store-customers-store?userId={Guid.NewGuid()}", new { channelId = channel }), "XTime:UserNotStoreCustomer");
    }

    [Fact]
    public async Task StoreSideRefusesCallersOutsideTheChannelsStore()
    {
        var store = await StoreAsync();
        var staff = await StaffAsync(store);
        // A user with no store link at all cannot make a store invite code.
        await AssertErrorAsync(await host.Client(Guid.NewGuid(), _tenant).PostAsync($"/api/app/store-customers-store/store-invite-code?channelId={store.ChannelId}", null), "XTime:UserNotInAnyStore");
        // Staff of a real store who name a channel their store is not in are refused the same way.
        // The store is therefore found from the caller and the channel together.
        await AssertErrorAsync(await host.Client(staff, _tenant).GetAsync($"/api/app/store-customers-store/page?ChannelId={Guid.NewGuid()}"), "XTime:UserNotInAnyStore");
    }

    [Fact]
    public async Task WeChatLoginFindsOrCreatesUserAndBindsStore()
    {
        var store = await StoreAsync();
        // An application client whose settings JSON carries an AppId and AppSecret. It is inserted
        // without switching tenant.
        var client = new ApplicationClients(Guid.NewGuid(), Guid.NewGuid(), "Mini", "{\"AppId\":\"wx01\",\"AppSecret\":\"s3\"}");
        await host.InScopeAsync(sp => sp.GetRequiredService<IApplicationClientsRepository>().InsertAsync(client, autoSave: true));
        var http = host.Client(tenantId: _tenant);
        // Builds the sign-in URL, sending Guid.Empty or an empty inviter when a store or invite
        // code is not wanted.
        string Login(string code, Guid storeId, string inviter = "") => $"/api/app/grant/customer-for-we-chat?applicationClientId={client.Id}&code={code}&storeId={storeId}&inviter={inviter}";

        // Signing in twice with the same code returns the same user, so the second call finds the
        // user the first one made.
        var first = await http.GetFromJsonAsync<JsonElement>(Login("c-1", store.Id));
        var again = await http.GetFromJsonAsync<JsonElement>(Login("c-1", store.Id));
        Assert.Equal(first.GetProperty("id").GetGuid(), again.GetProperty("id").GetGuid());
        var user = first.GetProperty("id").GetGuid();
        // The generated user name starts with o.
        Assert.StartsWith("o", first.GetProperty("userName").GetString());

        // A store invite code made by the store's staff binds the login to that store.
        var other = await StoreAsync();
        // Staff of the second store ask for a store invite code for that store's channel. The code
        // field of the answer is then passed as the inviter.
        var code = (await (await host.Client(await StaffAsync(other), _tenant).PostAsync($"/api/app/store-customers-store/store-invite-code?channelId={other.ChannelId}", null))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetString();
        // With no store id and only the invite code, a different user is made and bound to the
        // inviting store.
        var invited = await http.GetFromJsonAsync<JsonElement>(Login("c-2", Guid.Empty, code));
        var invitedId = invited.GetProperty("id").GetGuid();
        Assert.NotEqual(user, invitedId);

        await host.InScopeAsync(async sp =>
        {
            var customers = sp.GetRequiredService<IStoreCustomersRepository>();
            // Each sign-in produced one store-customer row: the plain one for the store id given,
            // and the invited one for the inviter's store.
            Assert.Equal(store.Id, (await customers.GetListAsync(c => c.UserId == user)).Single().StoreId);
            Assert.Equal(other.Id, (await customers.GetListAsync(c => c.UserId == invitedId)).Single().StoreId);
        });

        // An empty code answers 204 with no body instead of an error.
        Assert.Equal(HttpStatusCode.NoContent, (await http.GetAsync(Login("", store.Id))).StatusCode);
        // An unknown invite code and an unknown application client are both refused with
        // DataNotExists.
        await AssertErrorAsync(await http.GetAsync(Login("c-3", Guid.Empty, "NOSUCH")), "XTime:DataNotExists");
        await AssertErrorAsync(await http.GetAsync($"/api/app/grant/customer-for-we-chat?applicationClientId={Guid.NewGuid()}&code=c-1"), "XTime:DataNotExists");
    }
}
