using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using SiteDtos = QuaviNia.XTime.Site.Site.Admin.Dtos;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store's category content counters (admin side).
/// </summary>
public interface ICategoriesAdminAppService : IApplicationService
{
    Task UpdateAsync(Admin.Dtos.CategoryUpdateDto input);

    Task CreateAsync(Admin.Dtos.CategoryCreateDto input);

    Task DeleteAsync(Admin.Dtos.CategoryDeleteDto input);
}

/// <summary>
/// A store's category content counters, as the article services move them.
/// </summary>
public interface ICategoriesAppService : IApplicationService
{
    Task UpdateAsync(App.Dtos.CategoryUpdateDto input);

    Task CreateAsync(App.Dtos.CategoryCreateDto input);

    Task DeleteAsync(App.Dtos.CategoryDeleteDto input);
}

/// <summary>
/// The site categories a store has chosen (public side).
/// </summary>
public interface ICategoriesPublicAppService : IApplicationService
{
    Task<PagedResultDto<Public.Dtos.CategoriesPageDto>> GetPageAsync(Public.Dtos.CategoriesPageRequestDto input);
}

/// <summary>
/// The caller's store's own categories (store side).
/// </summary>
public interface ICategoriesStoreAppService : IApplicationService
{
    Task<PagedResultDto<Store.Dtos.CategoriesPageDto>> GetPageAsync(Store.Dtos.CategoriesPageRequestDto input);

    Task<SiteDtos.CategoriesDto> GetAsync(Guid id);

    Task<SiteDtos.CategoriesCreateResponseDto> InsertAsync(SiteDtos.CategoriesCreateDto input);

    Task<SiteDtos.CategoriesUpdateResponseDto> UpdateAsync(Guid id, SiteDtos.CategoriesUpdateDto input);

    Task DeleteAsync(Guid id);
}

/// <summary>
/// The categories stores are listed under (admin side).
/// </summary>
public interface IStoreCategoriesAdminAppService : IApplicationService
{
}

/// <summary>
/// The categories stores are listed under.
/// </summary>
public interface IStoreCategoriesAppService : IApplicationService
{
}

/// <summary>
/// The categories a store is listed under (store side).
/// </summary>
public interface IStoreCategoriesStoreAppService : IApplicationService
{
    Task Insert(Dtos.StoreCategoriesCreateDto input);
}
