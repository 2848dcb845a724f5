/*
 * Drives a merchant's onboarding with the payment platform's enterprise-registration API, one step
 * per method. OpenAsync applies for an account and stores a register row. ApplyNotifyAsync takes
 * the platform's signed callbacks, which set that row's open-account, payout and authentication
 * results. UploadAsync sends licence and ID images once IsOpenAccount is set, and ReportAsync
 * files the merchant report once AuthResult is set. AuthBindAsync and QueryAsync then act on the
 * stored report. Each step looks up the account config by OrgNo and TerminalNo and deserializes it
 * for certificate names, the key password and endpoint URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Store.Store.Admin;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using System.Linq.Expressions;
using QuaviNia.BaoFu.Payment;
using Volo.Abp.Uow;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Enum;
using QuaviNia.BaoFu.Payment.Dtos;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Microsoft.Extensions.Primitives;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// Business rejections come back inside a ResponseData envelope with a status and message.
/// Unexpected exceptions are logged and rethrown, except in the callback, which turns every
/// exception into a plain "FAIL" HTTP answer.
/// </summary>
public class StoreBfMerchantRegisterAdminService : ApplicationService, IStoreBfMerchantRegisterAdminService
{
    private readonly IBfAccountConfigRepository _bfAccountConfigRepository;
    private readonly IBfMerchantRegisterRepository _bfMerchantRegisterRepository;
    private readonly Manager.BfMerchantRegisterManager _bfMerchantRegisterManager;
    private readonly IBfMerchantReportRepository _bfMerchantReportRepository;
    private readonly Manager.BfMerchantReportManager _bfMerchantReportManager;
    /// <summary>
    /// Only the callback uses this, to read the posted form and to write the raw status code and
    /// body that the platform receives.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;

    public StoreBfMerchantRegisterAdminService(IBfAccountConfigRepository bfAccountConfigRepository, IBfMerchantRegisterRepository bfMerchantRegisterRepository, Manager.BfMerchantRegisterManager bfMerchantRegisterManager, IBfMerchantReportRepository bfMerchantReportRepository, Manager.BfMerchantReportManager bfMerchantReportManager, IHttpContextAccessor httpContextAccessor)
    {
        _bfAccountConfigRepository = bfAccountConfigRepository;
        _bfMerchantRegisterRepository = bfMerchantRegisterRepository;
        _bfMerchantRegisterManager = bfMerchantRegisterManager;
        _bfMerchantReportRepository = bfMerchantReportRepository;
        _bfMerchantReportManager = bfMerchantReportManager;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// 宝付平台申请开户
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<ResponseData<StoreBfMerchantCreateResponseDto>> OpenAsync(StoreBfMerchantCreateRequestDto input)
    {
        var response = new ResponseData<StoreBfMerchantCreateResponseDto>();
        try
        {
            // The account config is keyed by the pair OrgNo and TerminalNo. A missing row, or one
            // with an empty Config string, stops the request before anything is sent to the
            // platform.
            var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.OrgNo == input.OrgNo && x.TerminalNo == input.TerminalNo).ConfigureAwait(false);
            if (bfAccountConfig == null || bfAccountConfig.Config.IsNullOrEmpty())
            {
                response.Status = ResponseStatus.NotFoundConfigFailed;
                response.Message = "未配置宝付账号";
                return response;
            }
            // The deserialized config supplies the signing certificate file, its password and the
            // apply endpoint used in the request below.
            var bfPaymentConfig = bfAccountConfig.Config.Deserialize<BfPaymentConfigDto>();

            var requestDto = new ApiApplyRequestDto();
            // Certificate, password, endpoint and notify URL are assigned after the copy, so they
            // always come from the account config whatever the copy put in those properties.
            input.CopyProperties(requestDto);
            // The id is created before the platform call so that it can be embedded in the notify
            // URL. The register row inserted later reuses this same id, which is how
            // ApplyNotifyAsync finds the row from its route parameter.
            var registerId = GuidGenerator.Create();
            requestDto.PfxFileName = bfPaymentConfig.PfxFileName;
            requestDto.PrivatePW = bfPaymentConfig.PrivatePW;
            requestDto.AORurl = bfPaymentConfig.AORurl;
            requestDto.NotifyUrl = $"{ConfigHelper.Configuration["App:BfPayCallbackUrl"]}/api/store/admin/merchant-register/call-back/{registerId.ToString()}";
            // The serialized request carries the key password, so MaskSecret replaces it before
            // the request is logged.
            Logger.LogInformation("申请开户请求参数：{ApiApplyRequestDto}", MaskSecret(requestDto.SerializeObject(), bfPaymentConfig.PrivatePW));
            var applyResponse = EnterpriseRegistration.ApiApply(requestDto);
            // Both the transport flag and the platform's own result must agree. The comparison is
            // ordinal, so a result of "True" or "TRUE" counts as failure.
            if (applyResponse.Success && applyResponse.Result.Result == "true")
            {
                Logger.LogInformation("申请开户成功,LoginNo:{LoginNo}", input.LoginNo);
                // The row is built with the MerchantNo from the account config, not one from the
                // input, and is inserted only after the platform accepts the application. A
                // rejected application therefore leaves nothing stored.
                var bfMerchantRegister = await _bfMerchantRegisterManager.CreateNoSaveAsync(registerId, input.OrgNo, bfAccountConfig.MerchantNo, input.TerminalNo, input.LoginNo, input.Email, input.ContactMobile, input.MerchantName, string.Empty, input.CorporateName, input.CorporateIdCard, input.RegNo, string.Empty, false, false, false, false).ConfigureAwait(false);
                await _bfMerchantRegisterRepository.InsertAsync(bfMerchantRegister).ConfigureAwait(false);
                response.Data = new StoreBfMerchantCreateResponseDto() { Result = true, RegisterId = bfMerchantRegister.Id };
                response.Status = ResponseStatus.Success;
                response.Message = "申请开户成功";
                return response;
            }
            else
            {
                Logger.LogInformation("申请开户失败,LoginNo:{LoginNo}：{ErrorMsg}", input.LoginNo, applyResponse.ErrorMsg);
                // On rejection the platform's error text is passed to the caller as the message,
                // and no Data is set.
                response.Status = ResponseStatus.Failed;
                response.Message = applyResponse.ErrorMsg;
                return response;
            }
        }
        catch (Exception e)
        {
            // Rethrowing lets the unit of work discard any pending insert instead of committing a
            // partial result.
            Logger.LogError(e, "申请开户异常");
            throw;
        }
    }

    /// <summary>
    /// 企业开户结果通知处理
    /// </summary>
    /// <param name="bfMerchantRegisterId"></param>
    /// <returns></returns>
    [UnitOfWork]
    [Microsoft.AspNetCore.Mvc.HttpPost("api/store/admin/merchant-register/call-back/{bfMerchantRegisterId}")]
    public async Task ApplyNotifyAsync(string bfMerchantRegisterId)
    {
        try
        {
            // The form is flattened to one string per key. A field posted several times becomes
            // its values joined with commas, because that is how StringValues.ToString behaves.
            var parameters = _httpContextAccessor.HttpContext.Request.Form.ToDictionary(f => f.Key, f => f.Value.ToString());
            // This JSON of the form fields is what each branch below hands to the platform library
            // for signature checking. It is also what gets logged.
            var jsonParameters = parameters.SerializeObject();
            Logger.LogInformation("-----App：ApplyNotifyAsync，开户流程回调，bfMerchantRegisterId：{BfMerchantRegisterId}，content：{Content}！", bfMerchantRegisterId, jsonParameters);
            // The route value is parsed as a GUID. A value that does not parse raises an
            // exception, which the catch block answers with 500 "FAIL".
            var bfMerchantRegister = await _bfMerchantRegisterRepository.FindAsync(x => x.Id == Guid.Parse(bfMerchantRegisterId)).ConfigureAwait(false);

            if (bfMerchantRegister != null)
            {
                var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.OrgNo == bfMerchantRegister.OrgNo && x.TerminalNo == bfMerchantRegister.TerminalNo).ConfigureAwait(false);
                // Callbacks are verified with the certificate file named in the config, while
                // outgoing requests in this class are signed with the pfx file.
                var bfPaymentConfig = bfAccountConfig.Config.Deserialize<BfPaymentConfigDto>();
                // Only the presence of a field picks the branch. noticeType is tested first, so a
                // post that carries both noticeType and authFlag is handled as a payout result,
                // and a post with neither is treated as the account-opening result.
                if (parameters.TryGetValue("noticeType", out var noticeType))
                {
                    Logger.LogInformation("走打款结果通知流程");
                    var requestDto = new RemitNotifyRequestDto()
                    {
                        CerFileName = bfPaymentConfig.CerFileName,
                        Content = jsonParameters,
                    };
                    // The stored row is changed only when the signature check passes. A failed
                    // check leaves the row untouched and answers 500 "FAIL".
                    var remitResponse = EnterpriseRegistration.RemitNotifyValidData(requestDto);
                    if (remitResponse.Success)
                    {
                        Logger.LogInformation("-----App：ApplyNotifyAsync，打款结果回调，bfMerchantRegisterId：{BfMerchantRegisterId}，content：{Content}，验签成功！", bfMerchantRegisterId, remitResponse.Result.SerializeObject());
                        // The payout flag is true only when SuccessFlag is exactly "true". Any
                        // other value, including "True", records a failed payout.
                        await _bfMerchantRegisterManager.UpdatePayResultAsync(bfMerchantRegister, remitResponse.Result.SuccessFlag == "true").ConfigureAwait(false);
                        await _bfMerchantRegisterRepository.UpdateAsync(bfMerchantRegister).ConfigureAwait(false);
                        Logger.LogInformation("打款回调处理完成");
                        // The platform reads this raw status and body. The method itself returns
                        // nothing, so "OK" with 200 is the only success signal it sends.
                        _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                        await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.LogInformation("打款回调处理错误");
                        _httpContextAccessor.HttpContext.Response.StatusCode = 500;
                        await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);
                    }
                }
                else if (parameters.TryGetValue("authFlag", out var authFlag))
                {
                    Logger.LogInformation("走鉴权结果通知流程");
                    var requestDto = new RemitAuthNotifyRequestDto()
                    {
                        CerFileName = bfPaymentConfig.CerFileName,
                        Content = jsonParameters,
                    };
                    // This branch uses the same flow as the payout branch, but with the
                    // authentication-specific verification call and result fields.
                    var authResponse = EnterpriseRegistration.RemitAuthNotifyValidData(requestDto);
                    if (authResponse.Success)
                    {
                        Logger.LogInformation("-----App：ApplyNotifyAsync，鉴权结果回调，bfMerchantRegisterId：{BfMerchantRegisterId}，content：{Content}，验签成功！", bfMerchantRegisterId, authResponse.Result.SerializeObject());
                        // The contract number is recorded together with the result, and the result
                        // counts as passed only when AuthFlag equals "true". ReportAsync later
                        // refuses to run unless the register's AuthResult is set.
                        await _bfMerchantRegisterManager.UpdateAuthResultAsync(bfMerchantRegister, authResponse.Result.ContractNo, authResponse.Result.AuthFlag == "true").ConfigureAwait(false);
                        await _bfMerchantRegisterRepository.UpdateAsync(bfMerchantRegister).ConfigureAwait(false);
                        Logger.LogInformation("鉴权回调处理完成");
                        _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                        await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.LogInformation("鉴权回调处理错误");
                        _httpContextAccessor.HttpContext.Response.StatusCode = 500;
                        await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);
                    }
                }
                else
                {
                    // Any callback without noticeType or authFlag is handled here as the
                    // account-opening result.
                    Logger.LogInformation("走申请开户结果通知流程");
                    var requestDto = new ApiApplyNotifyValidRequestDto()
                    {
                        CerFileName = bfPaymentConfig.CerFileName,
                        Content = jsonParameters,
                    };
                    // If this check fails, IsOpenAccount stays false and UploadAsync keeps
                    // answering that it is still waiting for the opening result.
                    var validDataResponse = EnterpriseRegistration.ApiApplyNotifyValidData(requestDto);
                    if (validDataResponse.Success)
                    {
                        Logger.LogInformation("-----App：ApplyNotifyAsync，申请开户结果回调，bfMerchantRegisterId：{BfMerchantRegisterId}，content：{Content}，验签成功！", bfMerchantRegisterId, validDataResponse.Result.SerializeObject());
                        // A verified opening callback always marks the account open, without
                        // reading any result field. It also stores the platform's ApplyNo on the
                        // register row.
                        await _bfMerchantRegisterManager.UpdateIsOpenAccountAsync(bfMerchantRegister, true).ConfigureAwait(false);
                        await _bfMerchantRegisterManager.UpdateApplyNoAsync(bfMerchantRegister, validDataResponse.Result.ApplyNo).ConfigureAwait(false);
                        await _bfMerchantRegisterRepository.UpdateAsync(bfMerchantRegister).ConfigureAwait(false);
                        Logger.LogInformation("企业开户回调处理完成");
                        _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                        await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.LogInformation("企业开户回调处理错误");
                        _httpContextAccessor.HttpContext.Response.StatusCode = 500;
                        await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);
                    }
                }

            }
            else
            {
                // An unknown register id gets the same 500 "FAIL" answer as a failed signature
                // check.
                Logger.LogInformation("企业开户回调处理错误，注册信息不存在");
                _httpContextAccessor.HttpContext.Response.StatusCode = 500;
                await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);

            }
        }
        catch (Exception e)
        {
            // Every exception is swallowed here and answered with 500 "FAIL", so nothing
            // propagates to the framework's own error handling.
            Logger.LogError(e, "开户回调通知异常");
            _httpContextAccessor.HttpContext.Response.StatusCode = 500;
            await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);
        }
    }

    /// <summary>
    /// 宝付平台开户资料上传
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<ResponseData<StoreBfMerchantCreateUploadResponseDto>> UploadAsync(StoreBfMerchantCreateUploadRequestDto input)
    {
        var response = new ResponseData<StoreBfMerchantCreateUploadResponseDto>();
        try
        {
            // RegisterId is the id that OpenAsync returned. A missing row reuses the
            // NotFoundConfigFailed status that is also used for a missing config.
            var register = await _bfMerchantRegisterRepository.FindAsync(x => x.Id == input.RegisterId).ConfigureAwait(false);
            if (register == null)
            {
                response.Status = ResponseStatus.NotFoundConfigFailed;
                response.Message = "注册申请信息不存在";
                return response;
            }
            // IsOpenAccount is set only by a verified opening callback in ApplyNotifyAsync, so an
            // upload is refused until that callback has been processed.
            if (!register.IsOpenAccount)
            {
                response.Status = ResponseStatus.Failed;
                response.Message = "请等待申请开户结果";
                return response;
            }

            var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.OrgNo == register.OrgNo && x.TerminalNo == register.TerminalNo).ConfigureAwait(false);
            var bfPaymentConfig = bfAccountConfig.Config.Deserialize<BfPaymentConfigDto>();

            // The licence image may be up to 4 MB and each ID-card side up to 2 MB. An oversized
            // file throws, which the catch block logs and rethrows, so no request is sent.
            var baseBusinessLicense = ConvertIFormFileToBase64WithSizeLimit(input.BusinessLicense, 4);
            var baseLegalPersonIdCardFront = ConvertIFormFileToBase64WithSizeLimit(input.LegalPersonIdCardFront, 2);
            var baseLegalPersonIdCardBack = ConvertIFormFileToBase64WithSizeLimit(input.LegalPersonIdCardBack, 2);

            // Identity fields come from the stored register row. Only the email and the images
            // come from this request.
            var requestDto = new ApiApplyUploadRequestDto()
            {
                OrgNo = register.OrgNo,
                TerminalNo = register.TerminalNo,
                LoginNo = register.LoginNo,
                Email = input.Email,
                Base64ImgForLicense = baseBusinessLicense,
                Base64ImgFrontForCorporate = baseLegalPersonIdCardFront,
                Base64ImgBackForCorporate = baseLegalPersonIdCardBack,
                PfxFileName = bfPaymentConfig.PfxFileName,
                PrivatePW = bfPaymentConfig.PrivatePW,
                AOUurl = bfPaymentConfig.AOUurl,
            };
            // The serialized request includes the Base64 images as well as the password, and only
            // the password is masked.
            Logger.LogInformation("资料上传请求参数：{ApiApplyUploadRequestDto}", MaskSecret(requestDto.SerializeObject(), bfPaymentConfig.PrivatePW));
            var applyResponse = EnterpriseRegistration.ApiApplyUpdate(requestDto);
            // Success needs the transport flag plus a result of exactly "true", the same rule as
            // in OpenAsync.
            if (applyResponse.Success && applyResponse.Result.Result == "true")
            {
                Logger.LogInformation("资料上传成功,LoginNo:{LoginNo}", register.LoginNo);
                // The upload flag is persisted only when the platform has accepted the upload.
                await _bfMerchantRegisterManager.UpdateIsUploadAsync(register, true).ConfigureAwait(false);
                await _bfMerchantRegisterRepository.UpdateAsync(register).ConfigureAwait(false);
                response.Data = new StoreBfMerchantCreateUploadResponseDto() { Result = true };
                response.Status = ResponseStatus.Success;
                response.Message = "资料上传成功";
                return response;
            }
            else
            {
                Logger.LogInformation("资料上传失败,LoginNo:{LoginNo}：{ErrorMsg}", register.LoginNo, applyResponse.ErrorMsg);
                response.Status = ResponseStatus.Failed;
                response.Message = applyResponse.ErrorMsg;
                return response;
            }
        }
        catch (Exception e)
        {
            // Like the other admin methods, this logs and rethrows so the caller and the unit of
            // work both see the failure.
            Logger.LogError(e, "资料上传异常");
            throw;
        }
    }

    /// <summary>
    /// 商户进件
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<ResponseData<StoreBfMerchantReportResponseDto>> ReportAsync(StoreBfMerchantReportRequestDto input)
    {
        var response = new ResponseData<StoreBfMerchantReportResponseDto>();
        try
        {
            var register = await _bfMerchantRegisterRepository.FindAsync(x => x.Id == input.RegisterId).ConfigureAwait(false);
            if (register == null)
            {
                response.Status = ResponseStatus.NotFoundConfigFailed;
                response.Message = "注册申请信息不存在";
                return response;
            }
            // AuthResult is updated by the authentication branch of ApplyNotifyAsync. Until a
            // passing result arrives, filing the report is refused.
            if (!register.AuthResult)
            {
                response.Status = ResponseStatus.Failed;
                response.Message = "请等待小额鉴权结果";
                return response;
            }
            var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.OrgNo == register.OrgNo && x.TerminalNo == register.TerminalNo).ConfigureAwait(false);
            var bfPaymentConfig = bfAccountConfig.Config.Deserialize<BfPaymentConfigDto>();

            // The report type is fixed to "WECHAT". BizContent is forwarded from the caller as it
            // is, and the identity fields come from the register row.
            var reportDto = new MerchantCreateRequestDto()
            {
                OrgNo = register.OrgNo,
                MerchantNo = register.MerchantNo,
                TerminalNo = register.TerminalNo,
                LoginNo = register.LoginNo,
                ReportType = "WECHAT",
                BizContent = input.BizContent,
                PfxFileName = bfPaymentConfig.PfxFileName,
                PrivatePW = bfPaymentConfig.PrivatePW,
                MRCurl = bfPaymentConfig.MRCurl,
            };
            Logger.LogInformation("商户录入报备请求参数：{MerchantCreateRequestDto}", MaskSecret(reportDto.SerializeObject(), bfPaymentConfig.PrivatePW));
            var reportResponse = EnterpriseRegistration.MerchantCreate(reportDto);
            // Here success is signalled by State equal to "SUCCESS", not by a "true" result string
            // as in the opening and upload calls.
            if (reportResponse.Success && reportResponse.Result.State == "SUCCESS")
            {
                Logger.LogInformation("商户录入报备成功,RegisterId:{RegisterId},LoginNo:{LoginNo},SimId:{SimId}", register.Id, register.LoginNo, reportResponse.Result.SimId);
                // SimId and UniqueId from the platform are kept on the new report row.
                // AuthBindAsync later sends SimId and QueryAsync sends UniqueId, and both methods
                // locate the row through the ReportId returned below.
                var merchantReport = await _bfMerchantReportManager.CreateNoSaveAsync(register.OrgNo, register.MerchantNo, register.TerminalNo, register.LoginNo, reportResponse.Result.SimId, reportResponse.Result.UniqueId, string.Empty, string.Empty).ConfigureAwait(false);
                await _bfMerchantReportRepository.InsertAsync(merchantReport).ConfigureAwait(false);
                response.Data = new StoreBfMerchantReportResponseDto() { Result = true, State = reportResponse.Result.State, SimId = reportResponse.Result.SimId, ReportId = merchantReport.Id };
                response.Status = ResponseStatus.Success;
                return response;
            }
            else
            {
                Logger.LogInformation("商户录入报备失败,RegisterId:{RegisterId},LoginNo:{LoginNo}：{ErrorMsg}", register.Id, register.LoginNo, reportResponse.ErrorMsg);
                // A rejected report still returns the platform's State and SimId so that the
                // caller can see why, but no report row is stored.
                response.Data = new StoreBfMerchantReportResponseDto() { Result = false, State = reportResponse.Result.State, SimId = reportResponse.Result.SimId };
                response.Status = ResponseStatus.Failed;
                response.Message = reportResponse.ErrorMsg;
                return response;
            }

        }
        catch (Exception e)
        {
            Logger.LogError(e, "商户录入报备异常");
            throw;
        }
    }

    /// <summary>
    /// 进件绑定微信公众号支付目录信息报备
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<ResponseData<StoreBfMerchantAuthBindResponseDto>> AuthBindAsync(StoreBfMerchantAuthBindRequestDto input)
    {
        var response = new ResponseData<StoreBfMerchantAuthBindResponseDto>();
        try
        {
            var merchantReport = await _bfMerchantReportRepository.FindAsync(x => x.Id == input.ReportId).ConfigureAwait(false);
            if (merchantReport == null)
            {
                response.Status = ResponseStatus.NotFoundConfigFailed;
                response.Message = "商户报备信息不存在";
                return response;
            }
            // A report whose AuthType is already set is refused with ALREADYPARTNER. This is the
            // field that the success branch below passes on to UpdateAuthBindAsync.
            if (merchantReport.AuthType != null)
            {
                response.Status = ResponseStatus.ALREADYPARTNER;
                response.Message = "商户已授权";
                return response;
            }
            var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.OrgNo == merchantReport.OrgNo && x.TerminalNo == merchantReport.TerminalNo).ConfigureAwait(false);
            var bfPaymentConfig = bfAccountConfig.Config.Deserialize<BfPaymentConfigDto>();

            // The auth type is fixed to "APPLET". AuthContent comes from the caller, and the log
            // lines below label it AppId.
            var authBindRequestDto = new MerchantAuthBindRequestDto()
            {
                OrgNo = merchantReport.OrgNo,
                MerchantNo = merchantReport.MerchantNo,
                TerminalNo = merchantReport.TerminalNo,
                SimId = merchantReport.SimId,
                AuthType = "APPLET",
                AuthContent = input.AuthContent,
                PfxFileName = bfPaymentConfig.PfxFileName,
                PrivatePW = bfPaymentConfig.PrivatePW,
                RABurl = bfPaymentConfig.RABurl,
            };
            Logger.LogInformation("授权目录报备请求参数：{MerchantAuthBindRequestDto}", MaskSecret(authBindRequestDto.SerializeObject(), bfPaymentConfig.PrivatePW));
            var authBindResponse = EnterpriseRegistration.AuthBind(authBindRequestDto);
            // As with reporting, only a State of "SUCCESS" counts as accepted.
            if (authBindResponse.Success && authBindResponse.Result.State == "SUCCESS")
            {
                Logger.LogInformation("授权目录报备成功,ReportId:{ReportId},SimId:{SimId},AppId:{AppId}", merchantReport.Id, merchantReport.SimId, input.AuthContent);

                // The bind details are stored only after the platform accepts them, taking the
                // exact type and content that were sent.
                await _bfMerchantReportManager.UpdateAuthBindAsync(merchantReport, authBindRequestDto.AuthType, authBindRequestDto.AuthContent).ConfigureAwait(false);
                await _bfMerchantReportRepository.UpdateAsync(merchantReport).ConfigureAwait(false);
                response.Data = new StoreBfMerchantAuthBindResponseDto() { Result = true };
                response.Status = ResponseStatus.Success;
                return response;
            }
            else
            {
                Logger.LogInformation("授权目录报备失败,ReportId:{ReportId},SimId:{SimId},AppId:{AppId}：{ErrorMsg}", merchantReport.Id, merchantReport.SimId, input.AuthContent, authBindResponse.ErrorMsg);
                response.Status = ResponseStatus.Failed;
                response.Message = authBindResponse.ErrorMsg;
                return response;
            }

        }
        catch (Exception e)
        {
            Logger.LogInformation(e, "授权目录报备异常");
            throw;
        }
    }

    /// <summary>
    /// 商户报备查询
    /// </summary>
    /// <param name="reportId"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<ResponseData<MerchantQueryResponseDto>> QueryAsync(Guid reportId)
    {
        var response = new ResponseData<MerchantQueryResponseDto>();
        try
        {
            var merchantReport = await _bfMerchantReportRepository.FindAsync(x => x.Id == reportId).ConfigureAwait(false);
            if (merchantReport == null)
            {
                response.Status = ResponseStatus.NotFoundConfigFailed;
                response.Message = "商户报备信息不存在";
                return response;
            }

            // The config is found through the report's OrgNo and TerminalNo. The query then takes
            // its OrgNo, MerchantNo and TerminalNo from that config row, not from the report row.
            var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.OrgNo == merchantReport.OrgNo && x.TerminalNo == merchantReport.TerminalNo).ConfigureAwait(false);
            var bfPaymentConfig = bfAccountConfig.Config.Deserialize<BfPaymentConfigDto>();
            // UniqueId is the value stored by ReportAsync when the report was accepted.
            var queryRequestDto = new MerchantQueryRequestDto()
            {
                OrgNo = bfAccountConfig.OrgNo,
                MerchantNo = bfAccountConfig.MerchantNo,
                TerminalNo = bfAccountConfig.TerminalNo,
                UniqueId = merchantReport.UniqueId,
                PfxFileName = bfPaymentConfig.PfxFileName,
                PrivatePW = bfPaymentConfig.PrivatePW,
                MRQurl = bfPaymentConfig.MRQurl,
            };
            Logger.LogInformation("商户报备查询请求参数：{MerchantQueryRequestDto}", MaskSecret(queryRequestDto.SerializeObject(), bfPaymentConfig.PrivatePW));
            var queryResponse = EnterpriseRegistration.MerchantQuery(queryRequestDto);
            // The platform's query result is passed through unchanged as Data. Only the transport
            // Success flag is checked, not any state inside the result.
            if (queryResponse.Success)
            {
                response.Status = ResponseStatus.Success;
                response.Data = queryResponse.Result;
                return response;
            }
            else
            {
                response.Status = ResponseStatus.Failed;
                response.Message = queryResponse.ErrorMsg;
                return response;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "商户报备查询异常");
            throw;
        }
    }

    /// <summary>
    /// 转换并限制文件大小
    /// </summary>
    /// <param name="file"></param>
    /// <param name="sizeLimitMB"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    private string ConvertIFormFileToBase64WithSizeLimit(IFormFile file, int sizeLimitMB = 2)
    {
        // The whole upload is read into memory before its size is checked.
        using (var memoryStream = new MemoryStream())
        {
            file.CopyTo(memoryStream);
            var fileBytes = memoryStream.ToArray();

            // The limit is in binary megabytes: 4 gives 4,194,304 bytes and 2 gives 2,097,152
            // bytes. A file of exactly the limit passes.
            if (fileBytes.Length > sizeLimitMB * 1024 * 1024)
            {
                // file.Name is the form field name, not the uploaded file's name, so the message
                // names the field.
                throw new Exception($"{file.Name}文件大小超过限制，不能超过 {sizeLimitMB}MB.");
            }

            return Convert.ToBase64String(fileBytes);
        }
    }

    /// <summary>
    /// Replaces every occurrence of the secret in the text with "******". For example, content
    /// {"PrivatePW":"abc"} with secret "abc" becomes {"PrivatePW":"******"}.
    /// </summary>
    private static string MaskSecret(string content, string secret)
    {
        // When the content or the secret is null or empty, the content is returned as it is, so an
        // empty password never turns into a replace of the empty string.
        if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(secret))
        {
            return content;
        }
        return content.Replace(secret, "******");
    }
}
