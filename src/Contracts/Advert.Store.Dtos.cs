using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Advert.Store.Dtos;

/// <summary>
/// One advert space in a page of advert spaces.
/// </summary>
public class AdvertSpacesPageDto : CreationAuditedEntityDto<Guid>
{
    public Guid ApplicationClientId { get; set; }
    public Guid SiteId { get; set; }
    public string AdvertSpaceName { get; set; }
}

/// <summary>
/// A page request for advert spaces of one application client and site: page number (from 1),
/// page size and a name keyword.
/// </summary>
public class AdvertSpacesPageRequestDto
{
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid ApplicationClientId { get; set; }
    public Guid SiteId { get; set; }
    public string Keyword { get; set; }

    /// <summary>The number of rows before the requested page.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}

/// <summary>
/// A page request for the caller's store adverts: name and position filters, dynamic sorting
/// (default "Id desc").
/// </summary>
public class AdvertsPageRequestDto : PagedAndSortedResultRequestDto
{
    public string Name { get; set; }
    public string PositionName { get; set; }
}
