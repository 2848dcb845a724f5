using Newtonsoft.Json;

namespace QuaviNia.XTime.Helper;

/// <summary>
/// JSON helpers: property names are kept as declared (PascalCase), so System.Text.Json reads the
/// text back with its default, case-sensitive options. Usable as static calls or extensions.
/// </summary>
public static class JsonHelper
{
    /// <summary>The object as JSON text ("null" for null).</summary>
    public static string SerializeObject(this object value) => JsonConvert.SerializeObject(value);

    /// <summary>The JSON text as a <typeparamref name="T"/>; default for null or blank text.</summary>
    public static T Deserialize<T>(this string json)
        => string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json);

    /// <summary>Copies the source's members onto the target's members of the same name.</summary>
    public static void CopyProperties(this object source, object target)
    {
        if (source == null || target == null) return;
        JsonConvert.PopulateObject(JsonConvert.SerializeObject(source), target,
            new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
    }
}
