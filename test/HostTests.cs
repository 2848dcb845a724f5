/*
 * Smoke tests that start the real host through HostFixture and check routing, tenant resolution,
 * one AutoMapper profile and input validation. Each test class gets its own fixture instance, and
 * with it its own SQLite file. Most tests call in over the in-memory HTTP client. ProfileTests
 * instead opens a container scope and calls the object mapper directly.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>The host starts, loads the modules and answers over HTTP.</summary>
public class HostTests(HostFixture host) : IClassFixture<HostFixture>
{
    [Fact]
    public async Task UnknownRouteAnswers404()
    {
        var response = await host.Client().GetAsync("/api/app/no-such-service");
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }

    [Fact]
    public async Task MalformedTenantHeaderIsRefused()
    {
        var client = host.Client();
        client.DefaultRequestHeaders.Add("__tenant", "not-a-guid");
        var response = await client.GetAsync("/api/app/no-such-service");
        // Both this case and the unknown route above answer 404, so the status alone can't tell
        // them apart. Only the error body, read as ABP's error answer, shows that the tenant
        // header failed.
        var error = await response.Content.ReadFromJsonAsync<ErrorAnswer>();
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Contains("Tenant not found", error.Error.Message);
    }
}

/// <summary>The three AutoMapper profiles load and read the stored JSON back into lists.</summary>
public class ProfileTests(HostFixture host) : IClassFixture<HostFixture>
{
    [Fact]
    public async Task StoreJsonFieldsMapBackToLists()
    {
        await host.InScopeAsync(sp =>
        {
            var mapper = sp.GetRequiredService<Volo.Abp.ObjectMapping.IObjectMapper<StoreApplicationModule>>();
            // GetUninitializedObject builds the entity without running any constructor, so every
            // property keeps its default. Only Phone is then set, by reflection. Email is left at
            // its default and still has to map to an empty list.
            var store = (QuaviNia.XTime.Store.Store.Stores)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(QuaviNia.XTime.Store.Store.Stores));
            typeof(QuaviNia.XTime.Store.Store.Stores).GetProperty("Phone")!.SetValue(store, "[{\"Name\":\"Desk\",\"Phone\":\"123\"}]");
            var dto = mapper.Map<QuaviNia.XTime.Store.Store.Stores, QuaviNia.XTime.Store.Store.Admin.Dtos.StoresDto>(store);
            Assert.Equal("123", Assert.Single(dto.Phone).Phone);
            Assert.Empty(dto.Email);
            return Task.CompletedTask;
        });
    }
}

/// <summary>The conventional API's input validation, as ABP answers it.</summary>
public class ValidationTests(HostFixture host) : IClassFixture<HostFixture>
{
    [Fact]
    public async Task UnboundInputAnswers400()
    {
        // The caller header is set, but storeId is not a GUID and cannot bind to the input, so the
        // conventional API answers 400.
        var response = await host.Client(Guid.NewGuid()).PutAsJsonAsync("/api/app/categories-admin", new { storeId = "not-a-guid" });
        Assert.Equal(System.Net.HttpStatusCode.BadRequest, response.StatusCode);
    }
}
