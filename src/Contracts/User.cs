using Volo.Abp.Application.Services;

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
