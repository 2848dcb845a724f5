using QuaviNia.XTime.Site.Advert.Admin.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Site.Advert;

/// <summary>
/// A site advert (banner): what it shows, where it links to and where its data comes from.
/// </summary>
public class Adverts : AuditedAggregateRoot<Guid>
{
    /// <summary>Advert name.</summary>
    public string Name { get; set; }

    /// <summary>Name of the position (advert space) it is shown in.</summary>
    public string PositionName { get; set; }

    /// <summary>Title shown with the advert.</summary>
    public string Title { get; set; }

    /// <summary>Advert code.</summary>
    public string Code { get; set; }

    /// <summary>Remark.</summary>
    public string Comment { get; set; }

    /// <summary>Page component that shows the advert.</summary>
    public Guid? ComponentId { get; set; }

    /// <summary>Dynamic page area that shows the advert.</summary>
    public Guid? DynamicAreaId { get; set; }

    /// <summary>Data source of the advert content.</summary>
    public string DataSource { get; set; }

    /// <summary>Kind of data source.</summary>
    public int DataSourceType { get; set; }

    /// <summary>How the advert is displayed.</summary>
    public int DisplayType { get; set; }

    /// <summary>Kind of images.</summary>
    public int ImagesType { get; set; }

    /// <summary>Whether the content is static.</summary>
    public bool IsStatic { get; set; }

    /// <summary>Largest number of items shown.</summary>
    public int LimitedNumber { get; set; }

    /// <summary>Object the advert links to.</summary>
    public string LinkObject { get; set; }

    /// <summary>Mapping information of the linked object.</summary>
    public string LinkObjectMapInfo { get; set; }

    /// <summary>Kind of link.</summary>
    public int LinkType { get; set; }

    /// <summary>Link address.</summary>
    public string LinkUrl { get; set; }

    /// <summary>Order among adverts.</summary>
    public int SequenceNumber { get; set; }

    /// <summary>Stop value (display time).</summary>
    public int StopValue { get; set; }

    /// <summary>Store that owns the advert, if any.</summary>
    public Guid? StoreId { get; set; }

    /// <summary>Deletion marker: empty while the advert is live, set when it is deleted.</summary>
    public string DeleteIdentifer { get; set; }

    /// <summary>For EF Core.</summary>
    protected Adverts()
    {
    }

    /// <summary>Creates an advert with the given id.</summary>
    public Adverts(Guid id) : base(id)
    {
    }
}

/// <summary>
/// An advert space of a site, applied to one application client.
/// </summary>
public class AdvertSpaces : CreationAuditedAggregateRoot<Guid>
{
    /// <summary>Application client the space belongs to.</summary>
    public Guid ApplicationClientId { get; set; }

    /// <summary>Site the space belongs to.</summary>
    public Guid SiteId { get; set; }

    /// <summary>Name of the space.</summary>
    public string AdvertSpaceName { get; set; }

    /// <summary>For EF Core.</summary>
    protected AdvertSpaces()
    {
    }

    /// <summary>Creates an advert space.</summary>
    public AdvertSpaces(Guid id, Guid applicationClientId, Guid siteId, string advertSpaceName) : base(id)
    {
        ApplicationClientId = applicationClientId;
        SiteId = siteId;
        AdvertSpaceName = advertSpaceName;
    }
}

/// <summary>
/// Admin side of the site adverts: read, create, change and delete one advert.
/// </summary>
public interface IAdvertsAdminAppService : IApplicationService
{
    Task<AdvertsDto> GetAsync(Guid id);

    Task DeleteAsync(Guid id);

    Task<AdvertsUpdateResponseDto> UpdateAsync(Guid id, AdvertsUpdateDto input);

    Task<AdvertsCreateResponseDto> InsertAsync(AdvertsCreateDto input);
}

/// <summary>
/// Keeps the site adverts. A missing advert answers as not found.
/// </summary>
public class AdvertsAdminAppService(IRepository<Adverts, Guid> repository) : ApplicationService, IAdvertsAdminAppService
{
    public virtual async Task<AdvertsDto> GetAsync(Guid id)
    {
        var advert = await repository.GetAsync(id).ConfigureAwait(false);
        return ObjectMapper.Map<Adverts, AdvertsDto>(advert);
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        var advert = await repository.GetAsync(id).ConfigureAwait(false);
        await repository.DeleteAsync(advert).ConfigureAwait(false);
    }

    public virtual async Task<AdvertsUpdateResponseDto> UpdateAsync(Guid id, AdvertsUpdateDto input)
    {
        var advert = await repository.GetAsync(id).ConfigureAwait(false);
        ObjectMapper.Map(input, advert);
        advert = await repository.UpdateAsync(advert, autoSave: true).ConfigureAwait(false);
        return ObjectMapper.Map<Adverts, AdvertsUpdateResponseDto>(advert);
    }

    public virtual async Task<AdvertsCreateResponseDto> InsertAsync(AdvertsCreateDto input)
    {
        var advert = ObjectMapper.Map(input, new Adverts(GuidGenerator.Create()));
        advert = await repository.InsertAsync(advert, autoSave: true).ConfigureAwait(false);
        return ObjectMapper.Map<Adverts, AdvertsCreateResponseDto>(advert);
    }
}
