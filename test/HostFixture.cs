using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace QuaviNia.XTime.Store.Tests;

/// <summary>
/// The real host on a fresh SQLite file per test class; calls go through HTTP as a client's would.
/// </summary>
public class HostFixture : WebApplicationFactory<Program>
{
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"xtime-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={_database}");
        builder.UseSetting("Abp:Telemetry:IsEnabled", "false");
    }

    /// <summary>A client signed in as the given user (none: anonymous), in the given tenant.</summary>
    public HttpClient Client(Guid? userId = null, Guid? tenantId = null)
    {
        var client = CreateClient();
        if (userId != null) client.DefaultRequestHeaders.Add("X-User-Id", userId.ToString());
        if (tenantId != null) client.DefaultRequestHeaders.Add("__tenant", tenantId.ToString());
        return client;
    }

    /// <summary>Runs code in a scope of the host's container, as an in-process sender would.</summary>
    public async Task InScopeAsync(Func<IServiceProvider, Task> action)
    {
        using var scope = Services.CreateScope();
        await action(scope.ServiceProvider);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_database);
    }
}

/// <summary>Reads ABP's error answer.</summary>
public record ErrorAnswer(ErrorInfo Error);

/// <summary>The error's code and message.</summary>
public record ErrorInfo(string Code, string Message);
