/*
 * Declares the admin steps of a merchant's BaoFu registration, linked by the ids that earlier
 * steps return.
 */
using QuaviNia.BaoFu.Payment.Dtos;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Store.Admin;

/// <summary>A merchant's BaoFu registration: open, the provider's results, documents, filing, binding, query.</summary>
public interface IStoreBfMerchantRegisterAdminService : IApplicationService
{
    /// <summary>
    /// The returned RegisterId is what UploadAsync and ReportAsync take.
    /// </summary>
    Task<ResponseData<StoreBfMerchantCreateResponseDto>> OpenAsync(StoreBfMerchantCreateRequestDto input);

    /// <summary>
    /// Takes the register id as a string, not as a Guid.
    /// </summary>
    Task ApplyNotifyAsync(string bfMerchantRegisterId);

    Task<ResponseData<StoreBfMerchantCreateUploadResponseDto>> UploadAsync(StoreBfMerchantCreateUploadRequestDto input);

    /// <summary>
    /// The returned ReportId is what AuthBindAsync and QueryAsync take.
    /// </summary>
    Task<ResponseData<StoreBfMerchantReportResponseDto>> ReportAsync(StoreBfMerchantReportRequestDto input);

    Task<ResponseData<StoreBfMerchantAuthBindResponseDto>> AuthBindAsync(StoreBfMerchantAuthBindRequestDto input);

    Task<ResponseData<MerchantQueryResponseDto>> QueryAsync(Guid reportId);
}
