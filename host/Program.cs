using Volo.Abp.AspNetCore.Mvc;
using QuaviNia.XTime.Store.Host;

var builder = WebApplication.CreateBuilder(args);
await builder.AddApplicationAsync<XTimeHostModule>();
var app = builder.Build();
await app.InitializeApplicationAsync();
await app.RunAsync();

/// <summary>The web host's entry point (named for the test host).</summary>
public partial class Program;
