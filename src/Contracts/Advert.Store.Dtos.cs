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
