using System.Text.Json;
using Newtonsoft.Json;

namespace QuaviNia.XTime.Personage.Person.Models;

/// <summary>
/// The content of a personage's highlight details, stored as a JSON object; its members are kept
/// as they were written.
/// </summary>
[System.Text.Json.Serialization.JsonConverter(typeof(PersonageTopDetailsContentConverter))]
public class PersonageTopDetailsContentDto : Dictionary<string, object>
{
}

/// <summary>
/// The host's JSON for the details: they are read with Newtonsoft (JsonHelper), whose nested
/// values System.Text.Json can't write, so they go out as Newtonsoft writes them.
/// </summary>
public class PersonageTopDetailsContentConverter : System.Text.Json.Serialization.JsonConverter<PersonageTopDetailsContentDto>
{
    public override PersonageTopDetailsContentDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => JsonConvert.DeserializeObject<PersonageTopDetailsContentDto>(JsonDocument.ParseValue(ref reader).RootElement.GetRawText());

    public override void Write(Utf8JsonWriter writer, PersonageTopDetailsContentDto value, JsonSerializerOptions options)
        => writer.WriteRawValue(JsonConvert.SerializeObject(value));
}
