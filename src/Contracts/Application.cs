using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Application;

/// <summary>
/// The application clients, store side.
/// </summary>
public interface IApplicationClientsStoreAppService : IApplicationService
{
    Task<List<Store.Dtos.ApplicationClientsPageResponseDto>> GetListAsync(Guid applicationClientId);
}

/// <summary>
/// The navigation entries (no jobs of its own).
/// </summary>
public interface INavigationsAppService : IApplicationService
{
}

/// <summary>
/// The shown navigation entries of a store's application client, for anyone.
/// </summary>
public interface INavigationsPublicAppService : IApplicationService
{
    Task<PagedResultDto<Public.Dtos.NavigationsPageResponseDto>> GetPageAsync(Public.Dtos.NavigationsPageRequestDto input);
}

/// <summary>
/// The caller's store navigation entries.
/// </summary>
public interface INavigationsStoreAppService : IApplicationService
{
    Task<Store.Dtos.NavigationsDto> GetAsync(Guid id);

    Task<PagedResultDto<Store.Dtos.NavigationsPageResponseDto>> GetPageAsync(Store.Dtos.NavigationsPageRequestDto input);

    Task<Store.Dtos.NavigationsCreateResponseDto> InsertAsync(Store.Dtos.NavigationsCreateDto input);

    Task<Store.Dtos.NavigationsUpdateResponseDto> UpdateAsync(Guid id, Store.Dtos.NavigationsUpdateDto input);

    Task DeleteAsync(Guid id);

    Task UpdateParentIdAsync(Guid id, Store.Dtos.NavigationsUpdateParentIdRequestDto input);
}
