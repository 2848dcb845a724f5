namespace QuaviNia.XTime.Site.Common.Dtos;

/// <summary>
/// One key/value setting carried by a mystery code (for example StoreId).
/// </summary>
public class MysteryCodesConfigDto
{
    public string Key { get; set; }

    public string Value { get; set; }
}
