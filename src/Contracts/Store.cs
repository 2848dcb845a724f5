using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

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

    Task<StoreInviteCodeCreateResponseDto> CreateStoreInviteCodeAsync(Guid channelId);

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
        response.Store = ObjectMapper.Map<Stores, StoreUsersStoreDto>(found.store);
        return response;
    }
}
