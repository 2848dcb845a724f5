using System.Net;
using System.Net.Http.Json;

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
        var error = await response.Content.ReadFromJsonAsync<ErrorAnswer>();
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Contains("Tenant not found", error.Error.Message);
    }
}
