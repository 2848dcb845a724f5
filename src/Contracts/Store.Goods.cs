/*
 * Declares the store goods service contracts. The admin and signed-in user interfaces have no
 * operations. The buyer-facing one pages, reads and reviews a given store's goods. The store-side
 * one manages goods, taking only goods ids and requests, and all its writes return a
 * GoodsCreateUpdateResponseDto.
 */
using QuaviNia.XTime.Shop.Goods.Admin.Dto;
using QuaviNia.XTime.Shop.Goods.Public.Dto;
using QuaviNia.XTime.Store.Store.Public.Dtos;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Store;

/// <summary>Admin side of store goods (no operations).</summary>
public interface IStoreGoodsAdminAppService : IApplicationService { }

/// <summary>Signed-in user side of store goods (no operations).</summary>
public interface IStoreGoodsAppService : IApplicationService { }

/// <summary>Buyers' view of a store's goods.</summary>
public interface IStoreGoodsPublicAppService : IApplicationService
{
    /// <summary>
    /// Pages by StoreGoodSkuPageRequestDto.GetSkipCount: PageIndex 3 with PageSize 10 skips 20
    /// rows, and a PageIndex below 1 counts as 1.
    /// </summary>
    Task<PagedResultDto<GoodSkuPageResponseDto>> GetGoodSkuPageAsync(StoreGoodSkuPageRequestDto input);
    /// <summary>
    /// The goods id is passed apart from the input, which names the store and optionally an
    /// activity.
    /// </summary>
    Task<Shop.Goods.Public.Dto.GoodsDetailDto> GetAsync(Guid id, StoreGoodsDetailRequestDto input);
    Task<ShopGoodsBySKUResponseDto> GetShopGoodsBySKUAsync(StoreGoodsBySkuRequestDto input);
    Task<Shop.Goods.Public.Dto.GoodsDetailDto> GetGoodsInfoBySkuCode(StoreGoodsDetailBySkuCodeRequestDto input);
    Task<ShopGoodsSkuReviewsPageResponseDto> GetShopGoodsSkuReviewsPageAsync(StoreGoodsSkuReviewsPageRequestDto input);
}

/// <summary>The caller's store's goods, managed by its staff.</summary>
public interface IStoreGoodsStoreAppService : IApplicationService
{
    Task<GoodsCreateUpdateResponseDto> UpdateGoodsStatusAsync(Guid id, GoodsStatusRequestDto input);
    Task<string> GetGoodsIntroduceAsync(Guid id);
    Task<StoreGoodsDetailDto> GetGoodsAsync(Guid id);
    Task<GoodsCreateUpdateResponseDto> DeleteGoodsAsync(Guid id);
    Task<GoodsCreateUpdateResponseDto> UpdateGoodsAsync(Guid id, StoreGoodsUpdateRequestDto input);
    Task<GoodsCreateUpdateResponseDto> CreateGoodsAsync(StoreGoodsCreateRequestDto input);
    Task<GoodsCreateUpdateResponseDto> StockAdjustmentAsync(Guid id, GoodsStockAdjustmentRequestDto input);
    Task<GoodsCreateUpdateResponseDto> UpdateIsRecommendGoodsAsync(Guid id, GoodsIsRecommendRequestDto input);
    /// <summary>
    /// Returns one row per goods with its SKUs nested, while GoodsSkuPageAsync returns one row per
    /// SKU with its GoodsId.
    /// </summary>
    Task<PagedResultDto<GoodsPageResponseDto>> GetGoodsPageAsync(GoodsPageRequestDto input);
    Task<PagedResultDto<GoodsSkuPageResponseDto>> GoodsSkuPageAsync(GoodsSkuPageRequestDto input);
}
