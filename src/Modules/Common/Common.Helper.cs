using System.Security.Cryptography;
using Microsoft.Extensions.Configuration;

namespace QuaviNia.XTime.Common.Helper;

/// <summary>
/// The host's configuration for static callers (for example <c>App:BfPayCallbackUrl</c>); set
/// when the modules configure their services.
/// </summary>
public static class ConfigHelper
{
    public static IConfiguration Configuration { get; set; }
}

/// <summary>Random text.</summary>
public static class RandomHelper
{
    private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>A string of <paramref name="length"/> random letters and digits.</summary>
    public static string RandomStr(int length) => RandomNumberGenerator.GetString(Characters, length);
}
