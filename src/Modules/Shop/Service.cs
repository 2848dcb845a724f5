/*
 * Runs BaoFu account applications for the admin side: opening one, looking it up, and changing its
 * applicant details. Opening and changing share one path. FindConfigAsync loads the account
 * settings for an OrgNo and TerminalNo. Apply adds that config's credentials to the request and
 * calls the provider. Only when the provider answers Success with Result "true" is a
 * BfMerchantRegister written: inserted on open, updated on modify. Every call returns a
 * ResponseData whose Status and Message carry the failure instead of throwing.
 */
using Microsoft.Extensions.Logging;
using QuaviNia.BaoFu.Payment;
using QuaviNia.BaoFu.Payment.Dtos;
using QuaviNia.XTime.Enum;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Service.Dto.Admin;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using QuaviNia.XTime.Store.Store.Manager;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Shop.Service;

/// <summary>BaoFu account applications: apply, see where one stands, change the applicant details.</summary>
public interface IBfAccountAdminService : IApplicationService
{
    /// <summary>
    /// Returns the new register id in Data only when the provider accepted the application.
    /// </summary>
    Task<ResponseData<BfAccountCreateResponseDto>> OpenAsync(BfAccountCreateRequestDto input);

    /// <summary>
    /// Looks up an application kept by OpenAsync, by its register id.
    /// </summary>
    Task<ResponseData<CreateAccountQueryResponseDto>> QueryAsync(Guid registerId);

    /// <summary>
    /// Sends the stored application again with the changed details, and keeps those details only
    /// when the provider accepts it.
    /// </summary>
    Task<ResponseData<AccountModifyResponseDto>> ModifyAsync(BfAccountModifyRequestDto input);
}

/// <summary>
/// BaoFu account applications through the provider's account application call. An application is
/// kept as a BfMerchantRegister once the provider takes it; its account settings are the
/// BfAccountConfig of its OrgNo and TerminalNo.
/// </summary>
public class BfAccountAdminService(IBfAccountConfigRepository bfAccountConfigRepository, IBfMerchantRegisterRepository bfMerchantRegisterRepository,
    BfMerchantRegisterManager bfMerchantRegisterManager) : ApplicationService, IBfAccountAdminService
{
    public async Task<ResponseData<BfAccountCreateResponseDto>> OpenAsync(BfAccountCreateRequestDto input)
    {
        var response = new ResponseData<BfAccountCreateResponseDto>();
        // A config row whose Config string is empty counts as missing, so the caller gets
        // NotFoundConfigFailed here rather than a failure inside Apply.
        var config = await FindConfigAsync(input.OrgNo, input.TerminalNo).ConfigureAwait(false);
        if (config == null)
        {
            response.Status = ResponseStatus.NotFoundConfigFailed;
            response.Message = "未配置宝付账号";
            return response;
        }
        // The id is made before the provider call but is used only if the application is accepted,
        // so a rejected application leaves nothing stored.
        var registerId = GuidGenerator.Create();
        var request = new ApiApplyRequestDto();
        input.CopyProperties(request);
        var answer = Apply(request, config);
        // Both checks are needed: Success covers the call itself, and Result "true" covers the
        // provider's verdict. Either failing returns the provider's ErrorMsg as Message.
        if (!answer.Success || answer.Result.Result != "true")
        {
            Logger.LogInformation("宝付开户申请失败,LoginNo:{LoginNo}：{ErrorMsg}", input.LoginNo, answer.ErrorMsg);
            response.Status = ResponseStatus.Failed;
            response.Message = answer.ErrorMsg;
            return response;
        }
        // The register is built without being saved, so the notify URL can be set on it before the
        // single insert below.
        var register = await bfMerchantRegisterManager.CreateNoSaveAsync(registerId, input.OrgNo, config.MerchantNo, input.TerminalNo, input.LoginNo,
            input.Email, input.ContactMobile, input.MerchantName, string.Empty, input.CorporateName, input.CorporateIdCard, input.RegNo, string.Empty,
            false, false, false, false).ConfigureAwait(false);
        await bfMerchantRegisterManager.UpdateNotifyUrlAsync(register, input.NotifyUrl).ConfigureAwait(false);
        // autoSave writes the row at once, so the RegisterId returned to the caller already exists
        // when QueryAsync is called.
        await bfMerchantRegisterRepository.InsertAsync(register, autoSave: true).ConfigureAwait(false);
        response.Status = ResponseStatus.Success;
        response.Data = new BfAccountCreateResponseDto { RegisterId = register.Id };
        return response;
    }

    public async Task<ResponseData<CreateAccountQueryResponseDto>> QueryAsync(Guid registerId)
    {
        var response = new ResponseData<CreateAccountQueryResponseDto>();
        var register = await bfMerchantRegisterRepository.FindAsync(registerId).ConfigureAwait(false);
        if (register == null)
        {
            response.Status = ResponseStatus.Failed;
            response.Message = "宝付开户记录不存在";
            return response;
        }
        response.Data = new CreateAccountQueryResponseDto();
        // After the register's values are copied into the DTO, RegisterId is set from register.Id
        // explicitly.
        register.CopyProperties(response.Data);
        response.Data.RegisterId = register.Id;
        response.Status = ResponseStatus.Success;
        return response;
    }

    public async Task<ResponseData<AccountModifyResponseDto>> ModifyAsync(BfAccountModifyRequestDto input)
    {
        var response = new ResponseData<AccountModifyResponseDto>();
        var register = await bfMerchantRegisterRepository.FindAsync(input.RegisterId).ConfigureAwait(false);
        if (register == null)
        {
            response.Status = ResponseStatus.Failed;
            response.Message = "宝付开户记录不存在";
            return response;
        }
        // The settings come from the stored register's OrgNo and TerminalNo, so a change cannot
        // move an application to another account.
        var config = await FindConfigAsync(register.OrgNo, register.TerminalNo).ConfigureAwait(false);
        if (config == null)
        {
            response.Status = ResponseStatus.NotFoundConfigFailed;
            response.Message = "未配置宝付账号";
            return response;
        }
        // The application goes to the provider again with the changed details; they are kept only
        // when the provider takes it.
        var request = new ApiApplyRequestDto();
        // The request starts from the stored application, so fields the caller cannot change are
        // sent as they were first applied.
        register.CopyProperties(request);
        // Pick keeps the stored value when the input is null or empty. For example, MerchantName
        // "" with stored "Shop A" sends "Shop A", while "Shop B" sends "Shop B".
        request.Email = Pick(input.Email, register.Email);
        request.ContactMobile = Pick(input.ContactMobile, register.ContactMobile);
        request.MerchantName = Pick(input.MerchantName, register.MerchantName);
        request.CorporateName = Pick(input.CorporateName, register.CorporateName);
        request.CorporateIdCard = Pick(input.CorporateIdCard, register.CorporateIdCard);
        request.RegNo = Pick(input.RegNo, register.RegNo);
        var answer = Apply(request, config);
        if (!answer.Success || answer.Result.Result != "true")
        {
            Logger.LogInformation("宝付开户信息修改失败,LoginNo:{LoginNo}：{ErrorMsg}", register.LoginNo, answer.ErrorMsg);
            response.Status = ResponseStatus.Failed;
            response.Message = answer.ErrorMsg;
            return response;
        }
        // The register changes only after the provider has accepted the new details. A rejection
        // returns before this point and leaves the stored record as it was.
        await bfMerchantRegisterManager.UpdateApplyInfoAsync(register, input.Email, input.ContactMobile, input.MerchantName, input.CorporateName,
            input.CorporateIdCard, input.RegNo).ConfigureAwait(false);
        await bfMerchantRegisterRepository.UpdateAsync(register).ConfigureAwait(false);
        response.Status = ResponseStatus.Success;
        response.Data = new AccountModifyResponseDto { Result = true };
        return response;
    }

    private async Task<BfAccountConfig> FindConfigAsync(string orgNo, string terminalNo)
    {
        var config = await bfAccountConfigRepository.FindAsync(x => x.OrgNo == orgNo && x.TerminalNo == terminalNo).ConfigureAwait(false);
        // Returns null both when no row matches and when the row has no Config, so the callers
        // need only one null check.
        return config == null || string.IsNullOrEmpty(config.Config) ? null : config;
    }

    private static QuaviNia.BaoFu.Common.ResponseData<ApiApplyResponseDto> Apply(ApiApplyRequestDto request, BfAccountConfig config)
    {
        // Config holds the account settings as JSON. The certificate file name, its password and
        // the provider URL are copied from it onto the request before the call.
        var paymentConfig = config.Config.Deserialize<BfPaymentConfigDto>();
        request.PfxFileName = paymentConfig.PfxFileName;
        request.PrivatePW = paymentConfig.PrivatePW;
        request.AORurl = paymentConfig.AORurl;
        // The provider call is synchronous and blocks the async caller until the answer arrives.
        return EnterpriseRegistration.ApiApply(request);
    }

    private static string Pick(string value, string current) => string.IsNullOrEmpty(value) ? current : value;
}
