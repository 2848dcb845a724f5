/*
 * Admin-side shapes of a site advert. The page and single views carry the Adverts entity's shown
 * fields plus the audit data from AuditedEntityDto, but not DeleteIdentifer. The update shape has
 * the same editable fields without StoreId. The create shape inherits it unchanged, so new and
 * changed adverts take identical input. The create and update response shapes reuse AdvertsDto, so
 * callers get the full advert back.
 */
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Site.Advert.Admin.Dtos;

/// <summary>
/// One advert in a page of adverts.
/// </summary>
public class AdvertsPageDto : AuditedEntityDto<Guid>
{
    public string Name { get; set; }
    public string PositionName { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string Comment { get; set; }
    /// <summary>
    /// Null when no page component is set.
    /// </summary>
    public Guid? ComponentId { get; set; }
    /// <summary>
    /// Null when no dynamic area is set.
    /// </summary>
    public Guid? DynamicAreaId { get; set; }
    public string DataSource { get; set; }
    /// <summary>
    /// An integer code; the values it takes are not defined here.
    /// </summary>
    public int DataSourceType { get; set; }
    public int DisplayType { get; set; }
    public int ImagesType { get; set; }
    public bool IsStatic { get; set; }
    public int LimitedNumber { get; set; }
    public string LinkObject { get; set; }
    public string LinkObjectMapInfo { get; set; }
    public int LinkType { get; set; }
    public string LinkUrl { get; set; }
    public int SequenceNumber { get; set; }
    public int StopValue { get; set; }
    /// <summary>
    /// Null for an advert that no store owns.
    /// </summary>
    public Guid? StoreId { get; set; }
}

/// <summary>
/// One advert.
/// </summary>
public class AdvertsDto : AuditedEntityDto<Guid>
{
    public string Name { get; set; }
    public string PositionName { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string Comment { get; set; }
    public Guid? ComponentId { get; set; }
    public Guid? DynamicAreaId { get; set; }
    public string DataSource { get; set; }
    public int DataSourceType { get; set; }
    public int DisplayType { get; set; }
    public int ImagesType { get; set; }
    public bool IsStatic { get; set; }
    public int LimitedNumber { get; set; }
    public string LinkObject { get; set; }
    public string LinkObjectMapInfo { get; set; }
    public int LinkType { get; set; }
    public string LinkUrl { get; set; }
    public int SequenceNumber { get; set; }
    public int StopValue { get; set; }
    /// <summary>
    /// Null for an advert that no store owns.
    /// </summary>
    public Guid? StoreId { get; set; }
}

/// <summary>
/// The fields of an advert to change.
/// </summary>
public class AdvertsUpdateDto
{
    /// <summary>
    /// There is no StoreId among these fields, so neither an update nor a create names a store
    /// through this input.
    /// </summary>
    public string Name { get; set; }
    public string PositionName { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string Comment { get; set; }
    public Guid? ComponentId { get; set; }
    public Guid? DynamicAreaId { get; set; }
    public string DataSource { get; set; }
    public int DataSourceType { get; set; }
    public int DisplayType { get; set; }
    public int ImagesType { get; set; }
    /// <summary>
    /// Carried in both directions with the same meaning as the entity's IsStatic.
    /// </summary>
    public bool IsStatic { get; set; }
    public int LimitedNumber { get; set; }
    public string LinkObject { get; set; }
    public string LinkObjectMapInfo { get; set; }
    public int LinkType { get; set; }
    public string LinkUrl { get; set; }
    public int SequenceNumber { get; set; }
    /// <summary>
    /// The last editable field. AdvertsCreateDto adds nothing after it.
    /// </summary>
    public int StopValue { get; set; }
}

/// <summary>
/// The fields of a new advert.
/// </summary>
public class AdvertsCreateDto : AdvertsUpdateDto
{
}

/// <summary>
/// The advert as created.
/// </summary>
public class AdvertsCreateResponseDto : AdvertsDto
{
}

/// <summary>
/// The advert as changed.
/// </summary>
public class AdvertsUpdateResponseDto : AdvertsDto
{
}
