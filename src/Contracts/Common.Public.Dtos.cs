using QuaviNia.XTime.Store.Enum.Common;

namespace QuaviNia.XTime.Store.Common.Public.Dtos;

/// <summary>
/// Which channel's tags to list, in which order, and the page.
/// </summary>
public class ChannelTagsPageRequestDto
{
    public Guid ChannelId { get; set; }
    public SortType SortType { get; set; }
    public bool? IsTop { get; set; }
    /// <summary>Page number, from 1.</summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}

/// <summary>
/// A tag of a channel with its content count.
/// </summary>
public class ChannelTagsPageDto
{
    public Guid ChannelId { get; set; }
    public Guid StoreId { get; set; }
    public Guid TagId { get; set; }
    public string TagName { get; set; }
    public int ContentQuantity { get; set; }
    public int Sort { get; set; }
    public bool IsTop { get; set; }
}
