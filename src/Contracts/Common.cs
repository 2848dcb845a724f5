using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Common;

/// <summary>
/// Counts of the tags a store's contents carry in a channel (admin side).
/// </summary>
public interface IChannelTagsAdminAppService : IApplicationService
{
    Task InsertAsync(Admin.Dtos.ChannelTagsCreateDto input);

    Task DeleteAsync(Admin.Dtos.ChannelTagsDeleteDto input);

    Task UpdateAsync(Admin.Dtos.ChannelTagsDeleteDto oldTags, Admin.Dtos.ChannelTagsCreateDto newTags);
}

/// <summary>
/// The channel tags.
/// </summary>
public interface IChannelTagsAppService : IApplicationService
{
}

/// <summary>
/// A channel's tags (public side).
/// </summary>
public interface IChannelTagsPublicAppService : IApplicationService
{
    Task<PagedResultDto<Public.Dtos.ChannelTagsPageDto>> GetPageAsync(Public.Dtos.ChannelTagsPageRequestDto input);
}
