using Volo.Abp.Application.Services;
using Volo.Abp.Application.Dtos;
using AdminDtos = QuaviNia.XTime.Store.User.Admin.Dtos;
using PublicDtos = QuaviNia.XTime.Store.User.Public.Dtos;
using StoreDtos = QuaviNia.XTime.Store.User.Store.Dtos;

namespace QuaviNia.XTime.Store.User;

/// <summary>
/// Sign-up of store customers.
/// </summary>
public interface IAccountAppService : IApplicationService
{
    Task<App.Dtos.RegisterStoreCustomerResponseDto> RegisterCustomerAsync(App.Dtos.RegisterStoreCustomerRequestDto input);
}

/// <summary>
/// Sign-up of store managers.
/// </summary>
public interface IAccountStoreAppService : IApplicationService
{
    Task RegisterStoreManagerAsync(QuaviNia.XTime.Store.User.Store.Dtos.RegisterStoreManagerRequestDto input);
}

/// <summary>
/// The signed-in customer with the stores they are a customer of.
/// </summary>
public interface ICumtomersAppService : IApplicationService
{
    Task<QuaviNia.XTime.Store.Store.App.Dtos.StoreCustomersDto> GetCurrentCumtomerAsync();
}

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
