using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Appointment;

/// <summary>Appointment attributes (no operations of its own).</summary>
public interface IAppointmentAttributesAppService : IApplicationService
{
}

/// <summary>Appointment attribute categories (no operations of its own).</summary>
public interface IAppointmentCategoriesAppService : IApplicationService
{
}

/// <summary>SKU-attribute links (no operations of its own).</summary>
public interface IAppointmentSKUAttributesAppService : IApplicationService
{
}

/// <summary>SKU details (no operations of its own).</summary>
public interface IAppointmentSKUInfosAppService : IApplicationService
{
}

/// <summary>The public list of a channel's attribute categories with their attributes.</summary>
public interface IAppointmentAttributesPublicAppService : IApplicationService
{
    Task<List<Public.Dtos.AppointmentAttributesListDto>> GetList(Public.Dtos.AppointmentAttributesListRequestDto input);
}

/// <summary>The attribute categories with their attributes of the caller's channel.</summary>
public interface IAppointmentAttributesStoreAppService : IApplicationService
{
    Task<List<Store.Dtos.AppointmentAttributesListDto>> GetList();
}

/// <summary>Get, list, create, update and delete of SKU-category links, keyed by SKU and category.</summary>
public interface IAppointmentSKUCategoriesAppService : IApplicationService
{
    Task<Dtos.AppointmentSKUCategoriesDto> GetAsync(AppointmentSKUCategoriesKey id);
    Task<PagedResultDto<Dtos.AppointmentSKUCategoriesDto>> GetListAsync(PagedAndSortedResultRequestDto input);
    Task<Dtos.AppointmentSKUCategoriesDto> CreateAsync(Dtos.AppointmentSKUCategoriesCreateDto input);
    Task<Dtos.AppointmentSKUCategoriesDto> UpdateAsync(AppointmentSKUCategoriesKey id, Dtos.AppointmentSKUCategoriesUpdateDto input);
    Task DeleteAsync(AppointmentSKUCategoriesKey id);
}

/// <summary>Back-office SKUs: batch create, page, get one, hot/top/sort.</summary>
public interface IAppointmentSKUsAdminAppService : IApplicationService
{
    Task InsertAsync(Admin.Dtos.AppointmentSKUsCreateDto input);
    Task<PagedResultDto<Admin.Dtos.AppointmentSKUsPageResponseDto>> GetPageAsync(Admin.Dtos.AppointmentSKUsPageRequestDto input);
    Task<Admin.Dtos.AppointmentSKUsDto> SelectAsync(Guid id);
    Task UpdateIsHot(Admin.Dtos.UpdateIsHotRequestDto input);
    Task UpdateIsTop(Admin.Dtos.UpdateIsTopRequestDto input);
    Task UpdateSort(Admin.Dtos.UpdateSortRequestDto input);
}

/// <summary>Public SKUs: a store's list, a channel's page, one SKU.</summary>
public interface IAppointmentSKUsPublicAppService : IApplicationService
{
    Task<Public.Dtos.AppointmentSKUsListDto> GetListAsync(Guid storeId);
    Task<PagedResultDto<Public.Dtos.AppointmentSKUsPageResponseDto>> GetPageAsync(Public.Dtos.AppointmentSKUsPageRequestDto input);
    Task<Public.Dtos.AppointmentSKUsDto> SelectAsync(Guid id);
}

/// <summary>The signed-in customer's bookings: book, page, get one, cancel.</summary>
public interface IAppointmentOrdersAppService : IApplicationService
{
    Task<App.Dtos.AppointmentOrdersCreateResponseDto> InsertAsync(App.Dtos.AppointmentOrdersCreateDto input);
    Task<PagedResultDto<App.Dtos.AppointmentOrdersPageResponseDto>> GetPageAsync(App.Dtos.AppointmentOrdersPageRequestDto input);
    Task<App.Dtos.AppointmentOrdersDto> SelectAsync(Guid id);
    Task CancelAsync(Guid id);
}

/// <summary>The orders of the caller's store: page, get one, update status and remark.</summary>
public interface IAppointmentOrdersStoreAppService : IApplicationService
{
    Task<PagedResultDto<Store.Dtos.AppointmentOrdersPageResponseDto>> GetPageAsync(Store.Dtos.AppointmentOrdersPageRequestDto input);
    Task<Store.Dtos.AppointmentOrdersDto> SelectAsync(Guid id);
    Task UpdateAsync(Guid id, Store.Dtos.AppointmentOrdersUpdateDto input);
}
