using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Service.Dto.Admin;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using Volo.Abp.Domain.Repositories;
using SiteDtos = QuaviNia.XTime.Site.Site.Admin.Dtos;

namespace QuaviNia.XTime.Store.Store;

/// <summary>Admin side of the stores.</summary>
public interface IStoresAdminAppService : IApplicationService { }

/// <summary>The signed-in user's own store.</summary>
public interface IStoresStoreAppService : IApplicationService { }

/// <summary>The stores (no operations of its own).</summary>
public interface IStoresAppService : IApplicationService { }

/// <summary>The stores' descriptions (no operations of their own).</summary>
public interface IStoreInfosAppService : IApplicationService { }

/// <summary>Admin side of the users' links to stores.</summary>
public interface IStoreUsersAdminAppService : IApplicationService { }

/// <summary>The stores' pin-to-top details, keyed by store.</summary>
public interface IStoreTopDetailsAppService : IApplicationService { }

/// <summary>The stores' custom attributes (no operations yet).</summary>
public interface IStoreAttributesAppService : IApplicationService { }

/// <summary>The stores' bank cards (no operations yet).</summary>
public interface IStoreBankCardsAppService : IApplicationService { }

/// <summary>The attributes (no operations yet).</summary>
public interface IAttributesAppService : IApplicationService { }

/// <summary>Store side of the categories a store is listed under.</summary>
public interface IStoreCategoriesStoreAppService : IApplicationService
{
    /// <summary>Replaces the store's category links with the given ones.</summary>
    Task Insert(Dtos.StoreCategoriesCreateDto input);
}

/// <summary>A store's BaoFu account: apply, the provider's result, query, modify, list, one.</summary>
public interface IStoreBfAccountAdminService : IApplicationService
{
    Task<ResponseData<StoreBfAccountCreateResponseDto>> CreateAsync(StoreBfAccountCreateRequestDto input);

    Task OpenNotifyAsync(string registerId);

    Task<ResponseData<CreateAccountQueryResponseDto>> QueryAsync(Guid registerId);

    Task<ResponseData<AccountModifyResponseDto>> ModifyAsync(StoreBfAccountModifyRequestDto input);

    Task<ResponseData<PagedResultDto<StoreBfAccountRegisterPageResponseDto>>> GetPageAsync(StoreBfAccountRegisterPageRequestDto input);

    Task<ResponseData<StoreBfAccountDto>> GetAsync(Guid registerId);
}

/// <summary>
/// Store customers: basic operations (none yet).
/// </summary>
public interface IStoreCustomersAppService : IApplicationService
{
}

/// <summary>
/// The caller's store's customers (store side).
/// </summary>
public interface IStoreCustomersStoreAppService : IApplicationService
{
    Task<StoreCustomersUpdateResponseDto> UpdateAsync(Guid userId, StoreCustomersUpdateDto input);

    Task<Store.Dtos.StoreInviteCodeCreateResponseDto> CreateStoreInviteCodeAsync(Guid channelId);

    Task<PagedResultDto<StoreCustomersPageResponseDto>> GetPageAsync(StoreCustomersPageRequestDto input);

    Task<StoreCustomersDto> GetAsync(StoreCustomersRequestDto input);
}

/// <summary>
/// The caller as a store user (store side).
/// </summary>
public interface IStoreUsersStoreAppService : IApplicationService
{
    Task<StoreUsersCurrentDto> GetCurrentUserAsync(Guid channelId);
}

/// <summary>
/// Reads the caller's link to a store of a channel.
/// </summary>
public class StoreUsersStoreAppService(IStoreUsersRepository storeUsersRepository, IStoresRepository storesRepository)
    : StoreAppService, IStoreUsersStoreAppService
{
    /// <summary>
    /// The caller's passed link to a store of the channel, with the store; Store stays unset when
    /// the caller has no such link.
    /// </summary>
    public virtual async Task<StoreUsersCurrentDto> GetCurrentUserAsync(Guid channelId)
    {
        var userId = CurrentUser.Id;
        var links = await storeUsersRepository.GetQueryableAsync().ConfigureAwait(false);
        var stores = await storesRepository.GetQueryableAsync().ConfigureAwait(false);
        var query = from link in links
                    join store in stores on link.StoreId equals store.Id
                    where link.UserId == userId && link.Status == UserStatus.Pass && store.ChannelId == channelId
                    orderby link.CreateDate
                    select new { link, store };
        var found = await AsyncExecuter.FirstOrDefaultAsync(query).ConfigureAwait(false);
        if (found == null)
        {
            return new StoreUsersCurrentDto();
        }

        var response = ObjectMapper.Map<Users, StoreUsersCurrentDto>(found.link);
        response.Store = ObjectMapper.Map<Stores, Store.Dtos.StoreUsersStoreDto>(found.store);
        return response;
    }
}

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

