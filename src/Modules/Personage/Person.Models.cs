namespace QuaviNia.XTime.Personage.Person.Models;

/// <summary>
/// The content of a personage's highlight details, stored as a JSON object; its members are kept
/// as they were written.
/// </summary>
public class PersonageTopDetailsContentDto : Dictionary<string, object>
{
}
