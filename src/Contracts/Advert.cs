using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Site.Advert.Admin.Dtos;

namespace QuaviNia.XTime.Store.Advert;

/// <summary>
/// The caller's store adverts: site adverts linked to the store.
/// </summary>
public interface IAdvertsStoreAppService : IApplicationService
{
    Task<AdvertsDto> SelectAsync(Guid id);

    Task DeleteAsync(Guid id);

    Task<AdvertsUpdateResponseDto> UpdateAsync(Guid id, AdvertsUpdateDto input);

    Task<AdvertsCreateResponseDto> CreateAsync(AdvertsCreateDto input);

    Task<PagedResultDto<AdvertsPageDto>> GetPageAsync(Store.Dtos.AdvertsPageRequestDto input);
}

/// <summary>
/// The store adverts for anyone.
/// </summary>
public interface IAdvertsPublicAppService : IApplicationService
{
    Task<PagedResultDto<Public.Dtos.AdvertsPageResponseDto>> GetPageAsync(Public.Dtos.AdvertsPageRequestDto input);
}

/// <summary>
/// The advert spaces, store side.
/// </summary>
public interface IAdvertSpacesStoreAppService : IApplicationService
{
    Task<PagedResultDto<Store.Dtos.AdvertSpacesPageDto>> GetPageAsync(Store.Dtos.AdvertSpacesPageRequestDto input);
}
