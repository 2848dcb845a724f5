namespace QuaviNia.XTime.Store.Localization;

/// <summary>
/// The Store module's text resource.
/// </summary>
public class StoreResource
{
}
