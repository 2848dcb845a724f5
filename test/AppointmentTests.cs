/*
 * Drives the appointment endpoints end to end. SeedAsync builds a new World for each use: a store
 * created and approved through the HTTP jobs, a site category with comma-separated contents, a
 * ResidualTimes value written into the store info row, and two attribute categories with three
 * attributes inserted through repositories. SkusAsync then posts two SKUs through the admin batch
 * endpoint and finds their ids by code. Booking and BookAsync build customer orders on those SKUs.
 * Every World has fresh channel and store ids, so tests share the host without seeing each other's
 * rows, except where a total is only asserted as a lower bound.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Store.Appointment;
using QuaviNia.XTime.Store.Enum.Appointment;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>Appointments over HTTP: SKUs (admin, public), orders (customer, store), attributes, SKU-category links.</summary>
public class AppointmentTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// Route roots used below. Routes under Links add the SKU id and the category id as a two-part
    /// key.
    /// </summary>
    private const string Admin = "/api/app/appointment-skus-admin";
    private const string Public = "/api/app/appointment-skus-public";
    private const string Orders = "/api/app/appointment-orders";
    private const string OrdersStore = "/api/app/appointment-orders-store";
    private const string Links = "/api/app/appointment-skucategories";

    /// <summary>A store applied for through the jobs and passed, its staff user, a site category with contents made by the staff, and the channel's attribute categories and attributes.</summary>
    private record World(Guid Channel, Guid Store, Guid Staff, Guid Spec, Guid Base, Guid A60, Guid A90, Guid Vip, Guid SiteCategory);

    /// <summary>
    /// Sets a property by name through reflection. If the property is missing, GetProperty returns
    /// null and the call throws, which fails the test.
    /// </summary>
    private static void Set(object target, string name, object value) => target.GetType().GetProperty(name)!.SetValue(target, value);

    /// <summary>
    /// Requires a 200 answer, then reads the new record's id from the "id" property of the JSON
    /// body.
    /// </summary>
    private static async Task<Guid> CreatedIdAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return Id(await response.Content.ReadFromJsonAsync<JsonElement>());
    }

    private async Task<World> SeedAsync()
    {
        // The staff id is fresh. This user creates the store, and after the review below all of
        // its calls act for that store.
        Guid channel = Guid.NewGuid(), staff = Guid.NewGuid();
        var store = await CreatedIdAsync(await host.Client(staff).PostAsJsonAsync("/api/app/stores-store", new { channelId = channel, code = "S1", name = "Lotus Spa", address = "1 Garden Rd" }));
        // A review call from another fresh user sets the staff member's status for this store to
        // 1; the World record treats that as passed.
        Assert.Equal(HttpStatusCode.OK, (await host.Client(Guid.NewGuid()).PostAsJsonAsync($"/api/app/store-users-admin/{staff}/review", new { storeId = store, status = 1 })).StatusCode);
        // The contents "relax,oil" come back split into two strings on the public page.
        var category = await CreatedIdAsync(await host.Client(staff).PostAsJsonAsync("/api/app/categories-store", new { channelId = channel, title = "Massage", sort = 1, contents = "relax,oil" }));
        // The spec, base and attribute ids are made here so the repository inserts below and the
        // tests can refer to them.
        var w = new World(channel, store, staff, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), category);
        await host.InScopeAsync(async sp =>
        {
            var infos = sp.GetRequiredService<IStoreInfosRepository>();
            // Reads the info row of the new store. If none exists, the Set call below fails on
            // null.
            var info = await infos.FirstOrDefaultAsync(x => x.StoreId == w.Store);
            // 5 shows up later as storeResidualTimes on the public SKU page.
            Set(info, nameof(StoreInfos.ResidualTimes), 5);
            await infos.UpdateAsync(info, autoSave: true);
            var categories = sp.GetRequiredService<IAppointmentCategoriesRepository>();
            // Duration is the Spec category and Room the base-attribute category. Only base
            // categories are listed on the public SKU list.
            await categories.InsertAsync(new AppointmentCategories(w.Spec, w.Channel, "Duration", AppointmentCategoriesType.Spec, 1, 2), autoSave: true);
            await categories.InsertAsync(new AppointmentCategories(w.Base, w.Channel, "Room", AppointmentCategoriesType.BaseAttribute, 1, 1), autoSave: true);
            var attributes = sp.GetRequiredService<IAppointmentAttributesRepository>();
            // The attribute codes "60" and "90" become SKU codes, which SkusAsync searches for.
            await attributes.InsertAsync(new AppointmentAttributes(w.A60, w.Channel, w.Spec, "60", "60 minutes", 2), autoSave: true);
            await attributes.InsertAsync(new AppointmentAttributes(w.A90, w.Channel, w.Spec, "90", "90 minutes", 1), autoSave: true);
            await attributes.InsertAsync(new AppointmentAttributes(w.Vip, w.Channel, w.Base, "VIP", "VIP room", 1), autoSave: true);
        });
        return w;
    }

    private HttpClient Staff(World w) => host.Client(w.Staff);

    /// <summary>Creates two SKUs through the admin job; returns their ids (60 minutes + VIP, then 90 minutes).</summary>
    private async Task<(Guid Sku60, Guid Sku90)> SkusAsync(World w)
    {
        // One batch of two SKUs. The first has attributes A60 and VIP, the site category, sort 5
        // and SEO fields. The second has only A90, no categories and sort 3.
        var response = await Staff(w).PostAsJsonAsync(Admin, new
        {
            storeId = w.Store,
            data = new object[]
            {
                new { attributes = new[] { w.A60, w.Vip }, categories = new[] { w.SiteCategory }, title = "Foot 60", price = 88, marketPrice = 120, images = "f.jpg|g.jpg", sort = 5, status = 1, description = "An hour", seoTitle = "Foot hour", seoDescription = "A full hour", seoKeywords = "foot,hour" },
                new { attributes = new[] { w.A90 }, categories = Array.Empty<Guid>(), title = "Foot 90", price = 128, marketPrice = 160, images = "h.jpg", sort = 3, status = 1, description = "Ninety" },
            }
        });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The insert answer is not read for ids, so they are looked up on the channel's admin page
        // instead.
        var page = await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}");
        var items = page.GetProperty("items").EnumerateArray().ToList();
        // The SKU with A60 and VIP has code "60", so a SKU's code comes only from its Spec
        // attributes.
        return (Id(items.Single(x => x.GetProperty("code").GetString() == "60")), Id(items.Single(x => x.GetProperty("code").GetString() == "90")));
    }

    private static Guid Id(JsonElement e) => e.GetProperty("id").GetGuid();

    private static async Task<JsonElement> GetJson(HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    private static async Task<ErrorAnswer> Error(HttpResponseMessage response, HttpStatusCode status)
    {
        Assert.Equal(status, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<ErrorAnswer>();
    }

    /// <summary>
    /// The end is the start plus the given minutes, so passing 0 makes an empty slot. The config
    /// dictionary comes back as the JSON string {"oil":"lavender"}.
    /// </summary>
    private static object Booking(Guid sku, DateTime start, int minutes = 60)
        => new { skuId = sku, userName = "Mia", appointmentStartDateTime = start, appointmentEndDateTime = start.AddMinutes(minutes), appointmentPhone = "555-0101", config = new Dictionary<string, string> { ["oil"] = "lavender" } };

    /// <summary>
    /// Books a 60-minute slot at 10:00, daysAhead days from today, and returns the new order id.
    /// </summary>
    private async Task<Guid> BookAsync(HttpClient customer, Guid sku, int daysAhead = 3)
        => await CreatedIdAsync(await customer.PostAsJsonAsync(Orders, Booking(sku, DateTime.Today.AddDays(daysAhead).AddHours(10))));

    // ---- Admin SKUs

    [Fact]
    public async Task AdminInsertCreatesSkusWithCodesLinksAndInfo()
    {
        var w = await SeedAsync();
        var (sku60, sku90) = await SkusAsync(w);
        var dto = await GetJson(Staff(w), $"{Admin}/{sku60}");
        Assert.Equal("An hour", dto.GetProperty("description").GetString());
        // The three SEO values given for the first SKU come back unchanged on the admin DTO.
        Assert.Equal(new[] { "Foot hour", "A full hour", "foot,hour" }, new[] { "seoTitle", "seoDescription", "seoKeywords" }.Select(p => dto.GetProperty(p).GetString()));
        var plain = await GetJson(Staff(w), $"{Admin}/{sku90}");
        // The second SKU was sent without SEO fields, so seoTitle comes back as JSON null.
        Assert.Equal(("Ninety", JsonValueKind.Null), (plain.GetProperty("description").GetString(), plain.GetProperty("seoTitle").ValueKind));
        Assert.Equal(w.Channel, dto.GetProperty("channelId").GetGuid());
        // The SKU's attributes are grouped under their category names, Duration and then Room.
        Assert.Equal(new[] { "Duration", "Room" }, dto.GetProperty("attributes").EnumerateArray().Select(x => x.GetProperty("name").GetString()));
        // The site category listed at creation produced a link row keyed by SKU and category,
        // which carries the store id.
        var links = await GetJson(Staff(w), $"{Links}/{sku60}/{w.SiteCategory}");
        Assert.Equal(w.Store, links.GetProperty("storeId").GetGuid());
    }

    [Fact]
    public async Task AdminInsertSkipsACodeInTheStoreOrBatchAndRejectsForeignAttributes()
    {
        var w = await SeedAsync();
        await SkusAsync(w);
        // Code "90" already exists in this store. The duplicate is skipped, the call still answers
        // 200, and the total stays 2.
        var again = await Staff(w).PostAsJsonAsync(Admin, new { storeId = w.Store, data = new[] { new { attributes = new[] { w.A90 }, title = "Dup" } } });
        Assert.Equal(HttpStatusCode.OK, again.StatusCode);
        Assert.Equal(2, (await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}")).GetProperty("totalCount").GetInt32());

        var other = await SeedAsync();
        // Both items of this batch work out to code "60" because VIP is not a Spec attribute. Only
        // one is kept.
        var sameCode = await Staff(other).PostAsJsonAsync(Admin, new { storeId = other.Store, data = new[] { new { attributes = new[] { other.A60, other.Vip }, title = "VIP", status = 1 }, new { attributes = new[] { other.A60 }, title = "Plain", status = 1 } } });
        Assert.Equal(HttpStatusCode.OK, sameCode.StatusCode);
        Assert.Equal(1, (await GetJson(Staff(other), $"{Admin}/page?ChannelId={other.Channel}")).GetProperty("totalCount").GetInt32());
        // Attributes of another channel are refused with ParameterValueError.
        var foreign = await Staff(w).PostAsJsonAsync(Admin, new { storeId = w.Store, data = new[] { new { attributes = new[] { other.A60 }, title = "X" } } });
        Assert.Equal("XTime:ParameterValueError", (await Error(foreign, HttpStatusCode.BadRequest)).Error.Code);
        // An empty data array is refused with 400.
        var empty = await Staff(w).PostAsJsonAsync(Admin, new { storeId = w.Store, data = Array.Empty<object>() });
        await Error(empty, HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task AdminPageFiltersByAttributeCategoryAndKeywordAndPages()
    {
        var w = await SeedAsync();
        var (sku60, sku90) = await SkusAsync(w);
        // The page is ordered by sort descending, so sku60 (5) comes before sku90 (3). PageIndex
        // counts from 1.
        var first = await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}&PageIndex=1&PageSize=1");
        Assert.Equal(2, first.GetProperty("totalCount").GetInt32());
        Assert.Equal(sku60, Id(first.GetProperty("items")[0]));
        // Each page item includes its store, so the store name can be read there.
        Assert.Equal("Lotus Spa", first.GetProperty("items")[0].GetProperty("store").GetProperty("name").GetString());
        Assert.Equal(sku90, Id((await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}&PageIndex=2&PageSize=1")).GetProperty("items")[0]));
        Assert.Equal(sku90, Id((await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}&Attributes={w.A90}")).GetProperty("items").EnumerateArray().Single()));
        // An unknown attribute id matches nothing and returns total 0, not an error.
        Assert.Equal(0, (await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}&Attributes={Guid.NewGuid()}")).GetProperty("totalCount").GetInt32());
        // Only sku60 was linked to the site category.
        Assert.Equal(sku60, Id((await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}&CategoryId={w.SiteCategory}")).GetProperty("items").EnumerateArray().Single()));
        // The keyword "90" matches only the second SKU.
        Assert.Equal(sku90, Id((await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}&Keyword=90")).GetProperty("items").EnumerateArray().Single()));
    }

    [Fact]
    public async Task AdminSelectOfAnUnknownSkuIs404()
    {
        var w = await SeedAsync();
        // The admin select answers 404 for an unknown SKU, while the public select further down
        // answers 400 with DataNotExists.
        await Error(await Staff(w).GetAsync($"{Admin}/{Guid.NewGuid()}"), HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task AdminSetsHotTopAndSort()
    {
        var w = await SeedAsync();
        var (sku60, sku90) = await SkusAsync(w);
        Assert.Equal(HttpStatusCode.OK, (await Staff(w).PutAsJsonAsync($"{Admin}/is-hot", new { id = sku60, isHot = true })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Staff(w).PutAsJsonAsync($"{Admin}/is-top", new { id = sku60, isTop = true })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Staff(w).PutAsJsonAsync($"{Admin}/sort", new { id = sku90, sort = 9 })).StatusCode);
        var dto = await GetJson(Staff(w), $"{Admin}/{sku60}");
        Assert.True(dto.GetProperty("isHot").GetBoolean());
        Assert.True(dto.GetProperty("isTop").GetBoolean());
        // With sort 9, sku90 leads the page even though sku60 is both hot and top, so those flags
        // do not outrank sort in this ordering.
        Assert.Equal(sku90, Id((await GetJson(Staff(w), $"{Admin}/page?ChannelId={w.Channel}")).GetProperty("items")[0]));
    }

    [Fact]
    public async Task AdminFlagsRefuseAnEmptyOrUnknownId()
    {
        var w = await SeedAsync();
        // A request without an id gives ParameterValueError; a well-formed but unknown id gives
        // DataNotExists.
        Assert.Equal("XTime:ParameterValueError", (await Error(await Staff(w).PutAsJsonAsync($"{Admin}/is-hot", new { isHot = true }), HttpStatusCode.BadRequest)).Error.Code);
        Assert.Equal("XTime:DataNotExists", (await Error(await Staff(w).PutAsJsonAsync($"{Admin}/sort", new { id = Guid.NewGuid(), sort = 1 }), HttpStatusCode.BadRequest)).Error.Code);
    }

    // ---- Public SKUs

    [Fact]
    public async Task PublicListGivesBaseCategoriesInUseAndEnabledSkus()
    {
        var w = await SeedAsync();
        await SkusAsync(w);
        var list = await GetJson(host.Client(), $"{Public}?storeId={w.Store}");
        // Only base-attribute categories in use are listed: Room, with only VIP because no SKU
        // uses any other Room attribute.
        var category = list.GetProperty("categories").EnumerateArray().Single();
        Assert.Equal("Room", category.GetProperty("name").GetString());
        Assert.Equal(w.Vip, Id(category.GetProperty("attributes").EnumerateArray().Single()));
        // "skUs" is how the answer names the SKU list; both enabled SKUs are in it.
        Assert.Equal(2, list.GetProperty("skUs").GetArrayLength());
        // An unknown store id is refused with 400.
        await Error(await host.Client().GetAsync($"{Public}?storeId={Guid.NewGuid()}"), HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task PublicPageIsTheChannelsSkusPagedWithStoreAndCategories()
    {
        var w = await SeedAsync();
        var (sku60, sku90) = await SkusAsync(w);
        // A second World in another channel; the total of 2 below shows it is left out.
        await SeedAsync();
        var first = await GetJson(host.Client(), $"{Public}/page?ChannelId={w.Channel}&MaxResultCount=1");
        Assert.Equal(2, first.GetProperty("totalCount").GetInt32());
        var item = first.GetProperty("items").EnumerateArray().Single();
        Assert.Equal(sku60, Id(item));
        Assert.Equal("Foot 60", item.GetProperty("skuName").GetString());
        // The image URL is the first entry of the '|'-separated images, "f.jpg".
        Assert.Equal("f.jpg", item.GetProperty("skuImageUrl").GetString());
        Assert.Equal("Lotus Spa", item.GetProperty("storeName").GetString());
        Assert.Equal(5, item.GetProperty("storeResidualTimes").GetInt32());
        // The site category's comma-separated contents come back as an array.
        Assert.Equal(new[] { "relax", "oil" }, item.GetProperty("categories")[0].GetProperty("contents").EnumerateArray().Select(x => x.GetString()));
        // SkipCount=1 with one item per page returns the second SKU by sort.
        var second = await GetJson(host.Client(), $"{Public}/page?ChannelId={w.Channel}&MaxResultCount=1&SkipCount=1");
        Assert.Equal(sku90, Id(second.GetProperty("items")[0]));
    }

    [Fact]
    public async Task PublicSelectGivesStoreInfosAttributesAndCategories()
    {
        var w = await SeedAsync();
        var (sku60, _) = await SkusAsync(w);
        var dto = await GetJson(host.Client(), $"{Public}/{sku60}");
        Assert.Equal("Lotus Spa", dto.GetProperty("store").GetProperty("name").GetString());
        // The store was seeded without images, and mainImages comes back as one empty string
        // rather than an empty array.
        Assert.Equal(new[] { "" }, dto.GetProperty("store").GetProperty("mainImages").EnumerateArray().Select(x => x.GetString()));
        // No duration info was given for the SKU, so durationMinutes comes back as the string "0".
        Assert.Equal("0", dto.GetProperty("skuInfos").GetProperty("durationMinutes").GetString());
        var duration = dto.GetProperty("attributes")[0];
        // The first attribute group is Duration, and for sku60 it holds A60.
        Assert.Equal(w.A60, Id(duration.GetProperty("attributes")[0]));
        Assert.Equal("Massage", dto.GetProperty("categories")[0].GetProperty("title").GetString());
        Assert.Equal("XTime:DataNotExists", (await Error(await host.Client().GetAsync($"{Public}/{Guid.NewGuid()}"), HttpStatusCode.BadRequest)).Error.Code);
    }

    // ---- Attributes

    [Fact]
    public async Task StoreAttributesAreThoseOfTheCallersChannel()
    {
        var w = await SeedAsync();
        // No channel is passed; it comes from the caller's store.
        var list = await GetJson(Staff(w), "/api/app/appointment-attributes-store");
        Assert.Equal(new[] { "Duration", "Room" }, list.EnumerateArray().Select(x => x.GetProperty("name").GetString()));
        // The Duration group holds both of its attributes, 60 and 90.
        Assert.Equal(2, list[0].GetProperty("attributes").GetArrayLength());
        // A caller with no store is refused with 400.
        await Error(await host.Client(Guid.NewGuid()).GetAsync("/api/app/appointment-attributes-store"), HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task PublicAttributesAreThoseOfTheChannelAsked()
    {
        var w = await SeedAsync();
        await SeedAsync();
        var list = await GetJson(host.Client(), $"/api/app/appointment-attributes-public?ChannelId={w.Channel}");
        // Counts the attributes of the asked channel only: 60, 90 and VIP, while the second
        // World's three are left out.
        Assert.Equal(3, list.EnumerateArray().Sum(x => x.GetProperty("attributes").GetArrayLength()));
        // An unknown channel returns an empty array, not an error.
        Assert.Equal(0, (await GetJson(host.Client(), $"/api/app/appointment-attributes-public?ChannelId={Guid.NewGuid()}")).GetArrayLength());
    }

    // ---- Customer orders

    [Fact]
    public async Task CustomerBooksASlot()
    {
        var w = await SeedAsync();
        var (sku60, _) = await SkusAsync(w);
        var customer = host.Client(Guid.NewGuid());
        var id = await BookAsync(customer, sku60);
        var dto = await GetJson(customer, $"{Orders}/{id}");
        // The order takes its store from the SKU, because the booking names only the SKU.
        Assert.Equal(w.Store, dto.GetProperty("storeId").GetGuid());
        Assert.Equal((int)OrderStatus.Pending, dto.GetProperty("status").GetInt32());
        // The config dictionary is stored and returned as a JSON string.
        Assert.Equal("{\"oil\":\"lavender\"}", dto.GetProperty("config").GetString());
        Assert.Equal("1 Garden Rd", dto.GetProperty("store").GetProperty("address").GetString());
    }

    [Fact]
    public async Task BookingRefusesAPastOrEmptySlotAndAnUnknownOrDisabledSku()
    {
        var w = await SeedAsync();
        var (sku60, _) = await SkusAsync(w);
        var disabled = Guid.Empty;
        await host.InScopeAsync(async sp =>
        {
            // Inserted directly with Status 0 so there is a disabled SKU to book.
            var sku = new AppointmentSKUs(Guid.NewGuid(), w.Store, w.Channel) { Title = "Off", Status = 0 };
            disabled = sku.Id;
            await sp.GetRequiredService<IAppointmentSKUsRepository>().InsertAsync(sku, autoSave: true);
        });
        var customer = host.Client(Guid.NewGuid());
        var tomorrow = DateTime.Today.AddDays(1).AddHours(10);
        // Four bookings in turn: a start in the past, a zero-length slot, an unknown SKU and the
        // disabled SKU. Each is refused with the same error message.
        foreach (var booking in new[] { Booking(sku60, DateTime.Now.AddDays(-1)), Booking(sku60, tomorrow, 0), Booking(Guid.NewGuid(), tomorrow), Booking(disabled, tomorrow) })
            Assert.Equal("AppointmentOrdersCreate", (await Error(await customer.PostAsJsonAsync(Orders, booking), HttpStatusCode.BadRequest)).Error.Message);
        // No refused booking left an order behind.
        Assert.Equal(0, (await GetJson(customer, $"{Orders}/page")).GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task CustomerPagesOnlyOwnOrdersNewestFirst()
    {
        var w = await SeedAsync();
        var (sku60, sku90) = await SkusAsync(w);
        var customer = host.Client(Guid.NewGuid());
        var older = await BookAsync(customer, sku60);
        var newer = await BookAsync(customer, sku90);
        await BookAsync(host.Client(Guid.NewGuid()), sku90);
        // The order of another customer is not counted, so the total is 2. The newest booking
        // comes first.
        var page = await GetJson(customer, $"{Orders}/page?MaxResultCount=1");
        Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
        Assert.Equal("Lotus Spa", page.GetProperty("items")[0].GetProperty("store").GetProperty("name").GetString());
        Assert.Equal(newer, Id(page.GetProperty("items")[0]));
        Assert.Equal(older, Id((await GetJson(customer, $"{Orders}/page?MaxResultCount=1&SkipCount=1")).GetProperty("items")[0]));
    }

    [Fact]
    public async Task CustomerCancelsOwnOrderOnly()
    {
        var w = await SeedAsync();
        var (sku60, _) = await SkusAsync(w);
        var customer = host.Client(Guid.NewGuid());
        var id = await BookAsync(customer, sku60);
        // Another user can neither cancel nor read the order; both attempts get 400.
        await Error(await host.Client(Guid.NewGuid()).PostAsync($"{Orders}/{id}/cancel", null), HttpStatusCode.BadRequest);
        await Error(await host.Client(Guid.NewGuid()).GetAsync($"{Orders}/{id}"), HttpStatusCode.BadRequest);
        Assert.Equal(HttpStatusCode.OK, (await customer.PostAsync($"{Orders}/{id}/cancel", null)).StatusCode);
        // The owner's cancel sets the status to Cancel.
        Assert.Equal((int)OrderStatus.Cancel, (await GetJson(customer, $"{Orders}/{id}")).GetProperty("status").GetInt32());
    }

    // ---- Store-side orders

    [Fact]
    public async Task StorePagesItsOrdersNewestFirstWithStatusFilter()
    {
        var w = await SeedAsync();
        var (sku60, sku90) = await SkusAsync(w);
        var customer = host.Client(Guid.NewGuid());
        var older = await BookAsync(customer, sku60);
        var newer = await BookAsync(customer, sku90);
        var other = await SeedAsync();
        // The same customer also books at another store; that order must stay off this store's
        // pages.
        await BookAsync(customer, (await SkusAsync(other)).Sku60);
        await customer.PostAsync($"{Orders}/{older}/cancel", null);
        var page = await GetJson(Staff(w), $"{OrdersStore}/page");
        // A cancelled order is still listed. Orders come newest first: newer, then older.
        Assert.Equal(new[] { newer, older }, page.GetProperty("items").EnumerateArray().Select(Id));
        var cancelled = await GetJson(Staff(w), $"{OrdersStore}/page?Status={(int)OrderStatus.Cancel}");
        Assert.Equal(older, Id(cancelled.GetProperty("items").EnumerateArray().Single()));
        // A user who works for no store is refused with 400.
        await Error(await host.Client(Guid.NewGuid()).GetAsync($"{OrdersStore}/page"), HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task StoreGetsAndUpdatesOnlyItsOwnOrders()
    {
        var w = await SeedAsync();
        var (sku60, _) = await SkusAsync(w);
        var id = await BookAsync(host.Client(Guid.NewGuid()), sku60);
        // Store staff can set the status and a remark on an order of their store.
        var update = await Staff(w).PutAsJsonAsync($"{OrdersStore}/{id}", new { status = (int)OrderStatus.Confirmed, remark = "room 3" });
        Assert.Equal(HttpStatusCode.OK, update.StatusCode);
        var dto = await GetJson(Staff(w), $"{OrdersStore}/{id}");
        Assert.Equal((int)OrderStatus.Confirmed, dto.GetProperty("status").GetInt32());
        Assert.Equal("room 3", dto.GetProperty("remark").GetString());
        var other = await SeedAsync();
        // Staff of another store can neither read nor update the order; both get 400.
        await Error(await Staff(other).GetAsync($"{OrdersStore}/{id}"), HttpStatusCode.BadRequest);
        await Error(await Staff(other).PutAsJsonAsync($"{OrdersStore}/{id}", new { status = 2 }), HttpStatusCode.BadRequest);
    }

    // ---- SKU-category links (keyed by SKU and category)

    [Fact]
    public async Task LinksAreCreatedReadListedUpdatedAndDeleted()
    {
        var w = await SeedAsync();
        var (_, sku90) = await SkusAsync(w);
        var staff = Staff(w);
        // sku90 was created with no categories, so this link is new.
        var created = await staff.PostAsJsonAsync(Links, new { storeId = w.Store, skuId = sku90, categoryId = w.SiteCategory });
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        Assert.Equal(sku90, (await GetJson(staff, $"{Links}/{sku90}/{w.SiteCategory}")).GetProperty("skuId").GetGuid());
        // The links list is not limited by store, so the total is only checked as a lower bound:
        // sku60's link plus this one.
        Assert.True((await GetJson(staff, $"{Links}?MaxResultCount=100")).GetProperty("totalCount").GetInt32() >= 2);
        var updated = await staff.PutAsJsonAsync($"{Links}/{sku90}/{w.SiteCategory}", new { storeId = w.Store });
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await staff.DeleteAsync($"{Links}/{sku90}/{w.SiteCategory}")).StatusCode);
        // After the delete, reading the link answers 404.
        await Error(await staff.GetAsync($"{Links}/{sku90}/{w.SiteCategory}"), HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task LinkChangesNeedASignedInCaller()
    {
        var w = await SeedAsync();
        // An anonymous client gets 401 when it tries to create a link.
        var response = await host.Client().PostAsJsonAsync(Links, new { storeId = w.Store, skuId = Guid.NewGuid(), categoryId = w.SiteCategory });
        await Error(response, HttpStatusCode.Unauthorized);
    }

    [Fact]
    public async Task ServicesWithoutMethodsRegister()
    {
        // Only checks that these four services resolve from a scope; none of their endpoints are
        // called.
        await host.InScopeAsync(sp =>
        {
            Assert.NotNull(sp.GetRequiredService<AppointmentAttributesAppService>());
            Assert.NotNull(sp.GetRequiredService<AppointmentCategoriesAppService>());
            Assert.NotNull(sp.GetRequiredService<AppointmentSKUAttributesAppService>());
            Assert.NotNull(sp.GetRequiredService<AppointmentSKUInfosAppService>());
            return Task.CompletedTask;
        });
    }
}
