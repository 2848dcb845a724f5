using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Service.Dto.Admin;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Store;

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
