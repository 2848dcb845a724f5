/*
 * Exercises the payment provider's store account applications and merchant registration as a
 * tenant admin, and posts the provider's callbacks as form fields to the paths the code stored.
 * SeedAsync writes an account config for an org number, plus a store and an application client,
 * all under one tenant. ApplyAsync applies for a store account, then follows the account register
 * to its merchant register row to read the stored callback path. Most refusals still come back as
 * HTTP 200 with a numeric status in the body, so the helpers assert 200 and the tests compare that
 * status.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>
/// BaoFu store accounts and merchant registration over HTTP, with the provider's callbacks posted
/// as form fields to the URLs the code hands the provider.
/// </summary>
public class BaoFuTests(HostFixture host) : IClassFixture<HostFixture>
{
    private const string Account = "/api/app/store-bf-account-admin";
    private const string Merchant = "/api/app/store-bf-merchant-register-admin";
    /// <summary>
    /// Settings for the seeded account config, stored as JSON text on the config row.
    /// </summary>
    private const string ConfigJson = "{\"PfxFileName\":\"a.pfx\",\"PrivatePW\":\"pw\",\"CerFileName\":\"bf.cer\",\"PayApiUrl\":\"https://pay.invalid\","
        + "\"AORurl\":\"u1\",\"AOUurl\":\"u2\",\"MRCurl\":\"u3\",\"RABurl\":\"u4\",\"MRQurl\":\"u5\"}";
    /// <summary>
    /// This field is static, so every test in the class writes to the same tenant. That is why the
    /// page test reads up to 100 items and checks membership and relative order instead of exact
    /// counts.
    /// </summary>
    private static readonly Guid Tenant = Guid.NewGuid();

    /// <summary>
    /// Each access builds a client for a fresh user id inside the shared tenant.
    /// </summary>
    private HttpClient Admin => host.Client(Guid.NewGuid(), Tenant);

    /// <summary>
    /// storeId and clientId stay null for merchant registration. corporate can be set to an empty
    /// string to trigger the missing-field refusal, and email, merchant name and regNo are all
    /// derived from login.
    /// </summary>
    private static object Applicant(string org, string login, Guid? storeId = null, Guid? clientId = null, string corporate = "Li Lei") => new
    {
        storeId, clientId, orgNo = org, terminalNo = "T1", loginNo = login, email = login + "@example.com", contactMobile = "13800000000",
        merchantName = login + " Ltd", corporateName = corporate, corporateIdCard = "110101199001011234", regNo = "REG-" + login,
    };

    /// <summary>
    /// Asserts 200 before parsing, so business refusals are read from the body's status field
    /// rather than from the HTTP code.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    private static int Status(JsonElement answer) => answer.GetProperty("status").GetInt32();

    private async Task<JsonElement> PostAsync(string url, object body) => await Json(await Admin.PostAsJsonAsync(url, body));

    /// <summary>
    /// Posts form-urlencoded fields through a client with no user, and returns the HTTP code and
    /// the raw body text ("OK" or "FAIL").
    /// </summary>
    private async Task<(HttpStatusCode, string)> NotifyAsync(string path, params (string, string)[] fields)
    {
        var response = await host.Client().PostAsync(path, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));
        return (response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Switches the current tenant for the scope so that tenant-filtered repositories see the
    /// seeded rows. Disposing the returned handle restores the previous tenant.
    /// </summary>
    private Task WithRepositoryAsync<T>(Func<IRepository<T, Guid>, Task> action) where T : class, Volo.Abp.Domain.Entities.IEntity<Guid>
        => host.InScopeAsync(async sp =>
        {
            using (sp.GetRequiredService<ICurrentTenant>().Change(Tenant)) await action(sp.GetRequiredService<IRepository<T, Guid>>());
        });

    /// <summary>A BaoFu account config for the org, a store and a client.</summary>
    private async Task<(Guid Store, Guid Client)> SeedAsync(string org, string storeCode = "S1")
    {
        var (store, client) = (Guid.NewGuid(), Guid.NewGuid());
        await host.InScopeAsync(async sp =>
        {
            // Every insert below must run inside the tenant change so the rows belong to the
            // shared tenant.
            using var tenant = sp.GetRequiredService<ICurrentTenant>().Change(Tenant);
            // The config is keyed by org. Its merchant number "MER-" + org is the one the get and
            // query answers later echo.
            await sp.GetRequiredService<IBfAccountConfigRepository>().InsertAsync(new BfAccountConfig(Guid.NewGuid(), org, "MER-" + org, "T1", ConfigJson), true);
            await sp.GetRequiredService<IStoresRepository>().InsertAsync(new Stores(store, Guid.Empty, storeCode, "Store " + storeCode), true);
            await sp.GetRequiredService<IApplicationClientsRepository>().InsertAsync(new ApplicationClients(client, Guid.Empty, "Mini", "{\"SubMchId\":\"SUB-1\"}"), true);
        });
        return (store, client);
    }

    /// <summary>A store application accepted by the provider: its record id and the callback path it gave.</summary>
    private async Task<(Guid Id, string Callback, Guid Store, Guid Client)> ApplyAsync(string org)
    {
        var (store, client) = await SeedAsync(org);
        // The login is "l" + org, which the query test reads back.
        var answer = await PostAsync(Account, Applicant(org, "l" + org, store, client));
        Assert.Equal(0, Status(answer));
        // registerId is the id of the account register row, and it also appears at the end of the
        // callback path.
        var id = answer.GetProperty("data").GetProperty("registerId").GetGuid();
        string url = null;
        await WithRepositoryAsync<BfAccountRegister>(async r =>
        {
            var register = await r.GetAsync(id);
            // The account register's RegisterId points at a merchant register row, and that row
            // holds the NotifyUrl given to the provider.
            await host.InScopeAsync(async sp => url = (await sp.GetRequiredService<IBfMerchantRegisterRepository>().GetAsync(register.RegisterId)).NotifyUrl);
        });
        // AbsolutePath drops the scheme and host, so the path can be posted to the test server.
        return (id, new Uri(url).AbsolutePath, store, client);
    }

    [Fact]
    public async Task CreateAppliesOnceAndGivesTheProviderTheCallbackUrl()
    {
        var (id, callback, store, client) = await ApplyAsync("C1");
        // The callback path ends with the account register id from the create answer.
        Assert.Equal($"/api/store/admin/bf-account/register-call-back/{id}", callback);
        // A second application for the same store and client is refused with status 3.
        Assert.Equal(3, Status(await PostAsync(Account, Applicant("C1", "again", store, client))));
    }

    [Fact]
    public async Task CreateRefusesMissingStoreConfigOrFields()
    {
        var (store, client) = await SeedAsync("C2");
        // An unknown store and an unknown client both give status 2.
        Assert.Equal(2, Status(await PostAsync(Account, Applicant("C2", "x", Guid.NewGuid(), client))));
        Assert.Equal(2, Status(await PostAsync(Account, Applicant("C2", "x", store, Guid.NewGuid()))));
        // An org with no account config gives 4. An empty corporate name gives 1, with the missing
        // field named in the message.
        Assert.Equal(4, Status(await PostAsync(Account, Applicant("NONE", "x", store, client))));
        var refused = await PostAsync(Account, Applicant("C2", "x", store, client, corporate: ""));
        Assert.Equal((1, "missing corporateName"), (Status(refused), refused.GetProperty("message").GetString()));
    }

    [Fact]
    public async Task OpenNotifyStateOneMakesOnePaymentChannel()
    {
        var (id, callback, store, _) = await ApplyAsync("N1");
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync(callback, ("state", "1"), ("contractNo", "CN-1")));
        // The same success notice is sent twice, and both calls answer OK, yet only one payment
        // channel is created.
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync(callback, ("state", "1"), ("contractNo", "CN-1")));
        await WithRepositoryAsync<PaymentChannels>(async r =>
        {
            var channel = Assert.Single(await r.GetListAsync(x => x.StoreId == store));
            Assert.StartsWith("BaoFuPay-", channel.Code);
            // The contract number from the notice ends up in the channel config as SharingMerId.
            Assert.Contains("\"SharingMerId\":\"CN-1\"", channel.Config);
            await WithRepositoryAsync<BfAccountRegister>(async a =>
                Assert.Equal((Enum.Store.BfAccountRegisterStatus.Success, channel.Id), ((await a.GetAsync(id)).Status, (await a.GetAsync(id)).PaymentChannelId)));
        });
    }

    [Fact]
    public async Task OpenNotifyFailureAllowsANewApplicationAndBadNoticesFail()
    {
        var (id, callback, store, client) = await ApplyAsync("N2");
        // A notice without a state field answers 500 FAIL.
        Assert.Equal((HttpStatusCode.InternalServerError, "FAIL"), await NotifyAsync(callback, ("other", "x")));
        // State -1 is accepted with OK and marks the register Failure.
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync(callback, ("state", "-1"), ("errorMsg", "refused")));
        await WithRepositoryAsync<BfAccountRegister>(async r => Assert.Equal(Enum.Store.BfAccountRegisterStatus.Failure, (await r.GetAsync(id)).Status));
        // After a failure, the same store and client may apply again and get status 0, unlike
        // after the pending application in the first test, which gave 3.
        Assert.Equal(0, Status(await PostAsync(Account, Applicant("N2", "second", store, client))));
        // An unknown register id still answers OK, while a path segment that is not a Guid answers
        // 500 FAIL.
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync($"/api/store/admin/bf-account/register-call-back/{Guid.NewGuid()}", ("state", "1")));
        Assert.Equal((HttpStatusCode.InternalServerError, "FAIL"), await NotifyAsync("/api/store/admin/bf-account/register-call-back/not-a-guid", ("state", "1")));
    }

    [Fact]
    public async Task QueryAnswersTheProviderApplication()
    {
        var (id, _, _, _) = await ApplyAsync("Q1");
        var answer = await Json(await Admin.PostAsync($"{Account}/query?registerId={id}", null));
        Assert.Equal("lQ1", answer.GetProperty("data").GetProperty("loginNo").GetString());
        // An unknown register id gives status 2.
        Assert.Equal(2, Status(await Json(await Admin.PostAsync($"{Account}/query?registerId={Guid.NewGuid()}", null))));
    }

    [Fact]
    public async Task ModifyChangesTheApplicantAndGetShowsIt()
    {
        var (id, _, _, _) = await ApplyAsync("M1");
        // Only the email is sent. The get below shows that the other fields keep their earlier
        // values.
        Assert.Equal(0, Status(await PostAsync($"{Account}/modify", new { registerId = id, email = "new@example.com" })));
        var dto = (await Json(await Admin.GetAsync($"{Account}?registerId={id}"))).GetProperty("data");
        // The merchant name comes from the original login ("lM1 Ltd"), and the merchant number
        // comes from the org's account config.
        Assert.Equal(("new@example.com", "lM1 Ltd", "MER-M1"), (dto.GetProperty("email").GetString(), dto.GetProperty("merchantName").GetString(), dto.GetProperty("merchantNo").GetString()));
        // Modify and get both answer status 2 for an unknown register id.
        Assert.Equal(2, Status(await PostAsync($"{Account}/modify", new { registerId = Guid.NewGuid() })));
        Assert.Equal(2, Status(await Json(await Admin.GetAsync($"{Account}?registerId={Guid.NewGuid()}"))));
    }

    [Fact]
    public async Task PageFiltersAndSorts()
    {
        var first = await ApplyAsync("P1");
        var second = await ApplyAsync("P2");
        await NotifyAsync(second.Callback, ("state", "1"), ("contractNo", "CN-P2"));
        // Both stores were seeded with code S1, so the store name is "Store S1". The store filter
        // leaves only the second application, joined to the client name "Mini".
        var page = (await Json(await Admin.GetAsync($"{Account}/page?StoreId={second.Store}"))).GetProperty("data");
        Assert.Equal((1, "Store S1", "Mini"), (page.GetProperty("totalCount").GetInt32(), page.GetProperty("items")[0].GetProperty("storeName").GetString(),
            page.GetProperty("items")[0].GetProperty("applicationClientName").GetString()));
        // Status 1 selects the succeeded applications: the second one was notified with state 1,
        // and the first was never notified.
        var success = (await Json(await Admin.GetAsync($"{Account}/page?BfAccountRegisterStatus=1&MaxResultCount=100"))).GetProperty("data").GetProperty("items");
        Assert.Contains(success.EnumerateArray(), x => x.GetProperty("id").GetGuid() == second.Id);
        Assert.DoesNotContain(success.EnumerateArray(), x => x.GetProperty("id").GetGuid() == first.Id);
        // The sort expression uses the query's alias "F", with the space encoded as %20. Only the
        // relative position of the two applications is checked.
        var sorted = (await Json(await Admin.GetAsync($"{Account}/page?Sorting=F.CreationTime%20asc&MaxResultCount=100"))).GetProperty("data").GetProperty("items")
            .EnumerateArray().Select(x => x.GetProperty("id").GetGuid()).ToList();
        Assert.True(sorted.IndexOf(first.Id) < sorted.IndexOf(second.Id));
    }

    // ---- merchant registration ----

    private static string MerchantCallback(Guid id) => $"/api/store/admin/merchant-register/call-back/{id}";

    /// <summary>
    /// Merchant registration is opened with no store or client. Its answer gives the merchant
    /// register id that the merchant callback path ends with.
    /// </summary>
    private async Task<Guid> OpenMerchantAsync(string org)
    {
        await SeedAsync(org);
        var answer = await PostAsync($"{Merchant}/open", Applicant(org, "m" + org));
        Assert.Equal(0, Status(answer));
        return answer.GetProperty("data").GetProperty("registerId").GetGuid();
    }

    /// <summary>
    /// Each read opens a new scope, so every call sees the effects of callbacks already posted.
    /// </summary>
    private async Task<BfMerchantRegister> RegisterAsync(Guid id)
    {
        BfMerchantRegister register = null;
        await host.InScopeAsync(async sp => register = await sp.GetRequiredService<IBfMerchantRegisterRepository>().GetAsync(id));
        return register;
    }

    private async Task<JsonElement> UploadAsync(Guid id)
    {
        // The multipart form carries the register id and an email as text parts, plus three image
        // parts that all hold the same small byte content.
        var form = new MultipartFormDataContent { { new StringContent(id.ToString()), "RegisterId" }, { new StringContent("d@example.com"), "Email" } };
        foreach (var name in new[] { "BusinessLicense", "LegalPersonIdCardFront", "LegalPersonIdCardBack" })
            form.Add(new ByteArrayContent("image"u8.ToArray()), name, name + ".png");
        return await Json(await Admin.PostAsync($"{Merchant}/upload", form));
    }

    private async Task<Guid> ReportedAsync(string org)
    {
        var id = await OpenMerchantAsync(org);
        // The auth result must be recorded before a report is accepted, so this notice comes
        // first.
        await NotifyAsync(MerchantCallback(id), ("authFlag", "true"), ("contractNo", "CT"));
        return (await PostAsync($"{Merchant}/report", new { registerId = id, bizContent = "{}" })).GetProperty("data").GetProperty("reportId").GetGuid();
    }

    [Fact]
    public async Task MerchantOpenNeedsTheAccountConfig()
    {
        var id = await OpenMerchantAsync("O1");
        // The open records the login and the config's merchant number. IsOpenAccount stays false
        // until an applyNo notice arrives.
        Assert.Equal(("mO1", "MER-O1", false), ((await RegisterAsync(id)).LoginNo, (await RegisterAsync(id)).MerchantNo, (await RegisterAsync(id)).IsOpenAccount));
        // An org with no account config gives status 4.
        Assert.Equal(4, Status(await PostAsync($"{Merchant}/open", Applicant("NONE", "x"))));
    }

    [Fact]
    public async Task ApplyNotifyFieldsPickOpenRemitOrAuthResult()
    {
        var id = await OpenMerchantAsync("A1");
        // A notice carrying applyNo marks the account open and stores that number.
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync(MerchantCallback(id), ("applyNo", "AP-1")));
        // A REMIT notice sets PayResult from successFlag and AuthResult from authFlag, which is
        // why AuthResult reads false next.
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync(MerchantCallback(id), ("noticeType", "REMIT"), ("successFlag", "true"), ("authFlag", "false")));
        var register = await RegisterAsync(id);
        Assert.Equal((true, "AP-1", true, false), (register.IsOpenAccount, register.ApplyNo, register.PayResult, register.AuthResult));
        // A notice without noticeType that carries authFlag sets AuthResult and stores the
        // contract number.
        Assert.Equal((HttpStatusCode.OK, "OK"), await NotifyAsync(MerchantCallback(id), ("authFlag", "true"), ("contractNo", "CT-1")));
        Assert.Equal((true, "CT-1"), ((await RegisterAsync(id)).AuthResult, (await RegisterAsync(id)).ContractNo));
        // A notice with none of these fields answers 500 FAIL. Unlike the account callback, an
        // unknown register id also answers FAIL here.
        Assert.Equal((HttpStatusCode.InternalServerError, "FAIL"), await NotifyAsync(MerchantCallback(id), ("loginNo", "no applyNo")));
        Assert.Equal((HttpStatusCode.InternalServerError, "FAIL"), await NotifyAsync(MerchantCallback(Guid.NewGuid()), ("applyNo", "AP-2")));
    }

    [Fact]
    public async Task UploadWaitsForTheOpenResult()
    {
        var id = await OpenMerchantAsync("U1");
        // Upload gives status 1 until the open result has arrived, then 0, and it sets IsUpload.
        Assert.Equal(1, Status(await UploadAsync(id)));
        await NotifyAsync(MerchantCallback(id), ("applyNo", "AP-U"));
        Assert.Equal(0, Status(await UploadAsync(id)));
        Assert.True((await RegisterAsync(id)).IsUpload);
        // An unknown register id gives status 4 on upload.
        Assert.Equal(4, Status(await UploadAsync(Guid.NewGuid())));
    }

    [Fact]
    public async Task ReportWaitsForTheAuthResultAndNeedsContent()
    {
        var id = await OpenMerchantAsync("R1");
        // A report before the auth result gives status 1.
        Assert.Equal(1, Status(await PostAsync($"{Merchant}/report", new { registerId = id, bizContent = "{}" })));
        await NotifyAsync(MerchantCallback(id), ("authFlag", "true"), ("contractNo", "CT"));
        var refused = await PostAsync($"{Merchant}/report", new { registerId = id, bizContent = "" });
        // An empty bizContent gives status 1, with the data state reading "FAIL".
        Assert.Equal((1, "FAIL"), (Status(refused), refused.GetProperty("data").GetProperty("state").GetString()));
        // A non-empty bizContent after the auth result succeeds and returns a simId that starts
        // with "SIM".
        var data = (await PostAsync($"{Merchant}/report", new { registerId = id, bizContent = "{}" })).GetProperty("data");
        Assert.Equal("SUCCESS", data.GetProperty("state").GetString());
        Assert.StartsWith("SIM", data.GetProperty("simId").GetString());
    }

    [Fact]
    public async Task AuthBindBindsOnce()
    {
        var report = await ReportedAsync("B1");
        Assert.Equal(0, Status(await PostAsync($"{Merchant}/auth-bind", new { reportId = report, authContent = "wx123" })));
        // A second bind of the same report gives status 5, and an unknown report id gives 4.
        Assert.Equal(5, Status(await PostAsync($"{Merchant}/auth-bind", new { reportId = report, authContent = "wx123" })));
        Assert.Equal(4, Status(await PostAsync($"{Merchant}/auth-bind", new { reportId = Guid.NewGuid(), authContent = "wx" })));
    }

    [Fact]
    public async Task QueryAnswersTheFiling()
    {
        var report = await ReportedAsync("Y1");
        var data = (await Json(await Admin.PostAsync($"{Merchant}/query?reportId={report}", null))).GetProperty("data");
        // The query for a reported filing echoes the config's merchant number and the SUCCESS
        // state, and an unknown report id gives 4.
        Assert.Equal(("MER-Y1", "SUCCESS"), (data.GetProperty("merchantNo").GetString(), data.GetProperty("state").GetString()));
        Assert.Equal(4, Status(await Json(await Admin.PostAsync($"{Merchant}/query?reportId={Guid.NewGuid()}", null))));
    }
}
