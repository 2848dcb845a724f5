using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;

namespace QuaviNia.XTime.Store.Advert.Public.Dtos;

/// <summary>
/// One advert in the public page of store adverts.
/// </summary>
public class AdvertsPageResponseDto : AuditedEntityDto<Guid>
{
    public string Title { get; set; }
    public string Code { get; set; }
    public string Comment { get; set; }
    public Guid? ComponentId { get; set; }
    public Guid? DynamicAreaId { get; set; }
    public string DataSource { get; set; }
    public int DataSourceType { get; set; }

    /// <summary>True when the advert carries a deletion marker.</summary>
    public bool DeleteIdentifer { get; set; }

    public int DisplayType { get; set; }
    public ExtraPropertyDictionary ExtraProperties { get; set; }
    public int ImagesType { get; set; }
    public bool IsStatic { get; set; }
    public int LimitedNumber { get; set; }
    public string LinkObject { get; set; }
    public string LinkObjectMapInfo { get; set; }
    public int LinkType { get; set; }
    public string LinkUrl { get; set; }
    public int SequenceNumber { get; set; }
    public int StopValue { get; set; }
    public Guid? StoreId { get; set; }
}

/// <summary>
/// A page request for the store adverts.
/// </summary>
public class AdvertsPageRequestDto : PagedResultRequestDto
{
}
