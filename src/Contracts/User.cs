using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using AdminDtos = QuaviNia.XTime.Store.User.Admin.Dtos;
using PublicDtos = QuaviNia.XTime.Store.User.Public.Dtos;
using StoreDtos = QuaviNia.XTime.Store.User.Store.Dtos;

namespace QuaviNia.XTime.Store.User;

/// <summary>Staff of any store, for the admin side (the store comes with the input).</summary>
public interface IStaffInfosAdminAppService : IApplicationService
{
    Task<AdminDtos.StaffInfosDto> GetAsync(Guid id);
    Task<PagedResultDto<AdminDtos.StaffInfosPageDto>> GetPageAsync(AdminDtos.StaffInfosPageRequestDto input);
    Task<AdminDtos.StaffInfosCreateResponseDto> InsertAsync(AdminDtos.StaffInfosCreateDto input);
    Task<AdminDtos.StaffInfosUpdateResponseDto> UpdateAsync(Guid id, AdminDtos.StaffInfosUpdateDto input);
    Task DeleteAsync(Guid id);
}

/// <summary>Staff of the caller's own store.</summary>
public interface IStaffInfosStoreAppService : IApplicationService
{
    Task<StoreDtos.StaffInfosDto> GetAsync(Guid id);
    Task<PagedResultDto<StoreDtos.StaffInfosPageDto>> GetPageAsync(StoreDtos.StaffInfosPageRequestDto input);
    Task<StoreDtos.StaffInfosCreateResponseDto> InsertAsync(StoreDtos.StaffInfosCreateDto input);
    Task<StoreDtos.StaffInfosUpdateResponseDto> UpdateAsync(Guid id, StoreDtos.StaffInfosUpdateDto input);
    Task DeleteAsync(Guid id);
}

/// <summary>Staff as visitors see them.</summary>
public interface IStaffInfosPublicAppService : IApplicationService
{
    Task<PublicDtos.StaffInfosDto> GetAsync(Guid id);
    Task<PagedResultDto<PublicDtos.StaffInfosPageDto>> GetPageAsync(PublicDtos.StaffInfosPageRequestDto input);
}

/// <summary>The staff service without jobs of its own.</summary>
public interface IStaffInfosAppService : IApplicationService
{
}
