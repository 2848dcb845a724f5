namespace QuaviNia.XTime.Store.Enum.Common;

/// <summary>
/// Order of a list of channel tags.
/// </summary>
public enum SortType
{
    /// <summary>By the tag's sort value, highest first.</summary>
    SORT = 0,
    /// <summary>By the number of contents carrying the tag, highest first.</summary>
    QUANTITY = 1,
}
