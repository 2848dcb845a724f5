using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Service.Dto.Admin;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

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
