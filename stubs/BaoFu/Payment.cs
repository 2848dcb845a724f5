// Plain stand-in for the BaoFu payment SDK's merchant registration and account calls
// (QuaviNia.BaoFu.Payment: EnterpriseRegistration, AccountInfoManager; not served) and the BaoFu
// provider behind them. Each call checks the request's required fields and answers from them; it
// signs, encrypts and verifies with nothing (no keys, no certificates read) and calls no network.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using QuaviNia.BaoFu.Common;
using QuaviNia.BaoFu.Payment.Dtos;

namespace QuaviNia.BaoFu.Payment
{
    /// <summary>Enterprise registration: account application, documents, filing, binding, query, notifications.</summary>
    public static class EnterpriseRegistration
    {
        /// <summary>Account application; the provider accepts it when every required field is given.</summary>
        public static ResponseData<ApiApplyResponseDto> ApiApply(ApiApplyRequestDto request)
            => Answer(request, r => new ApiApplyResponseDto { Result = "true", LoginNo = r.LoginNo },
                ("orgNo", request?.OrgNo), ("terminalNo", request?.TerminalNo), ("loginNo", request?.LoginNo),
                ("merchantName", request?.MerchantName), ("corporateName", request?.CorporateName),
                ("corporateIdCard", request?.CorporateIdCard), ("regNo", request?.RegNo), ("contactMobile", request?.ContactMobile),
                ("pfxFileName", request?.PfxFileName), ("url", request?.AORurl), ("notifyUrl", request?.NotifyUrl));

        /// <summary>Document upload; the three images must be Base64 text.</summary>
        public static ResponseData<ApiApplyUploadResponseDto> ApiApplyUpdate(ApiApplyUploadRequestDto request)
        {
            var answer = Answer(request, r => new ApiApplyUploadResponseDto { Result = "true", LoginNo = r.LoginNo },
                ("orgNo", request?.OrgNo), ("terminalNo", request?.TerminalNo), ("loginNo", request?.LoginNo), ("email", request?.Email),
                ("base64ImgForLicense", request?.Base64ImgForLicense), ("base64ImgFrontForCorporate", request?.Base64ImgFrontForCorporate),
                ("base64ImgBackForCorporate", request?.Base64ImgBackForCorporate), ("pfxFileName", request?.PfxFileName), ("url", request?.AOUurl));
            if (!answer.Success) return answer;
            foreach (var image in new[] { request.Base64ImgForLicense, request.Base64ImgFrontForCorporate, request.Base64ImgBackForCorporate })
                if (!Convert.TryFromBase64String(image, new byte[image.Length], out _))
                    return Fail<ApiApplyUploadResponseDto>("image is not Base64 text");
            return answer;
        }

        /// <summary>Merchant filing; SimId and UniqueId are derived from the filed merchant and content.</summary>
        public static ResponseData<MerchantCreateResponseDto> MerchantCreate(MerchantCreateRequestDto request)
        {
            var answer = Answer(request, r => new MerchantCreateResponseDto
                {
                    State = "SUCCESS",
                    SimId = "SIM" + Digest(r.OrgNo, r.MerchantNo, r.LoginNo, r.ReportType),
                    UniqueId = "U" + Digest(r.MerchantNo, r.LoginNo, r.BizContent),
                },
                ("orgNo", request?.OrgNo), ("merchantNo", request?.MerchantNo), ("terminalNo", request?.TerminalNo), ("loginNo", request?.LoginNo),
                ("reportType", request?.ReportType), ("bizContent", request?.BizContent), ("pfxFileName", request?.PfxFileName), ("url", request?.MRCurl));
            answer.Result ??= new MerchantCreateResponseDto { State = "FAIL" };
            return answer;
        }

        /// <summary>Binds an authorisation (mini-program app id) to a filed merchant.</summary>
        public static ResponseData<MerchantAuthBindResponseDto> AuthBind(MerchantAuthBindRequestDto request)
        {
            var answer = Answer(request, r => new MerchantAuthBindResponseDto { State = "SUCCESS", SimId = r.SimId },
                ("orgNo", request?.OrgNo), ("merchantNo", request?.MerchantNo), ("terminalNo", request?.TerminalNo), ("simId", request?.SimId),
                ("authType", request?.AuthType), ("authContent", request?.AuthContent), ("pfxFileName", request?.PfxFileName), ("url", request?.RABurl));
            answer.Result ??= new MerchantAuthBindResponseDto { State = "FAIL", SimId = request?.SimId };
            return answer;
        }

        /// <summary>Queries a filing by its UniqueId.</summary>
        public static ResponseData<MerchantQueryResponseDto> MerchantQuery(MerchantQueryRequestDto request)
            => Answer(request, r => new MerchantQueryResponseDto { UniqueId = r.UniqueId, MerchantNo = r.MerchantNo, TerminalNo = r.TerminalNo, State = "SUCCESS" },
                ("orgNo", request?.OrgNo), ("merchantNo", request?.MerchantNo), ("terminalNo", request?.TerminalNo), ("uniqueId", request?.UniqueId),
                ("pfxFileName", request?.PfxFileName), ("url", request?.MRQurl));

        /// <summary>Checks a remit-result notification (noticeType, successFlag).</summary>
        public static ResponseData<RemitNotifyResponseDto> RemitNotifyValidData(RemitNotifyRequestDto request)
            => Notify(request?.CerFileName, request?.Content, f => new RemitNotifyResponseDto
                { NoticeType = f["noticeType"], SuccessFlag = f["successFlag"], LoginNo = f.GetValueOrDefault("loginNo") }, "noticeType", "successFlag");

        /// <summary>Checks a small-amount auth notification (authFlag, contractNo when passed).</summary>
        public static ResponseData<RemitAuthNotifyResponseDto> RemitAuthNotifyValidData(RemitAuthNotifyRequestDto request)
            => Notify(request?.CerFileName, request?.Content, f => new RemitAuthNotifyResponseDto
                { AuthFlag = f["authFlag"], ContractNo = f.GetValueOrDefault("contractNo"), LoginNo = f.GetValueOrDefault("loginNo") }, "authFlag");

        /// <summary>Checks an account-application notification (applyNo).</summary>
        public static ResponseData<ApiApplyNotifyValidResponseDto> ApiApplyNotifyValidData(ApiApplyNotifyValidRequestDto request)
            => Notify(request?.CerFileName, request?.Content, f => new ApiApplyNotifyValidResponseDto
                { ApplyNo = f["applyNo"], LoginNo = f.GetValueOrDefault("loginNo") }, "applyNo");

        internal static ResponseData<T> Notify<T>(string cerFileName, string content, Func<Dictionary<string, string>, T> read, params string[] required)
        {
            if (string.IsNullOrEmpty(cerFileName)) return Fail<T>("missing cerFileName");
            Dictionary<string, string> fields;
            try
            {
                fields = JsonConvert.DeserializeObject<Dictionary<string, string>>(content ?? string.Empty);
            }
            catch (JsonException)
            {
                return Fail<T>("notification content is not JSON");
            }
            return Fields(fields, read, required);
        }

        internal static ResponseData<T> Fields<T>(IDictionary<string, string> content, Func<Dictionary<string, string>, T> read, params string[] required)
        {
            var fields = new Dictionary<string, string>(content ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            var missing = required.FirstOrDefault(k => string.IsNullOrEmpty(fields.GetValueOrDefault(k)));
            return missing != null ? Fail<T>($"missing {missing}") : new ResponseData<T> { Success = true, Result = read(fields) };
        }

        private static ResponseData<TResult> Answer<TRequest, TResult>(TRequest request, Func<TRequest, TResult> result, params (string Name, string Value)[] required)
        {
            if (request == null) return Fail<TResult>("missing request");
            var missing = required.FirstOrDefault(f => string.IsNullOrWhiteSpace(f.Value)).Name;
            return missing != null ? Fail<TResult>($"missing {missing}") : new ResponseData<TResult> { Success = true, Result = result(request) };
        }

        internal static ResponseData<T> Fail<T>(string message) => new() { Success = false, ErrorCode = "PARAM_ERROR", ErrorMsg = message };

        private static string Digest(params string[] parts)
            => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", parts))))[..16];
    }

    /// <summary>Account (wallet) notifications.</summary>
    public static class AccountInfoManager
    {
        /// <summary>Reads an account-opening notification (state; contractNo when opened).</summary>
        public static ResponseData<CreateAccountNotifyResponseDto> NotifyAccountDecrypt(CreateAccountNotifyRequestDto request)
        {
            if (string.IsNullOrEmpty(request?.CerFileName)) return EnterpriseRegistration.Fail<CreateAccountNotifyResponseDto>("missing cerFileName");
            var answer = EnterpriseRegistration.Fields(request.Content, f => new CreateAccountNotifyResponseDto
                { State = f["state"], ContractNo = f.GetValueOrDefault("contractNo"), ErrorMsg = f.GetValueOrDefault("errorMsg") }, "state");
            return answer.Success && answer.Result.State == "1" && string.IsNullOrEmpty(answer.Result.ContractNo)
                ? EnterpriseRegistration.Fail<CreateAccountNotifyResponseDto>("missing contractNo")
                : answer;
        }
    }
}

namespace QuaviNia.BaoFu.Payment.Dtos
{
    /// <summary>Account application.</summary>
    public class ApiApplyRequestDto
    {
        public string OrgNo { get; set; }
        public string TerminalNo { get; set; }
        public string LoginNo { get; set; }
        public string Email { get; set; }
        public string ContactMobile { get; set; }
        public string MerchantName { get; set; }
        public string CorporateName { get; set; }
        public string CorporateIdCard { get; set; }
        public string RegNo { get; set; }
        public string NotifyUrl { get; set; }
        public string PfxFileName { get; set; }
        public string PrivatePW { get; set; }
        public string AORurl { get; set; }
    }

    /// <summary>Answer to an account application ("true" when accepted).</summary>
    public class ApiApplyResponseDto
    {
        public string Result { get; set; }
        public string LoginNo { get; set; }
    }

    /// <summary>Document upload: licence and both ID card sides as Base64.</summary>
    public class ApiApplyUploadRequestDto
    {
        public string OrgNo { get; set; }
        public string TerminalNo { get; set; }
        public string LoginNo { get; set; }
        public string Email { get; set; }
        public string Base64ImgForLicense { get; set; }
        public string Base64ImgFrontForCorporate { get; set; }
        public string Base64ImgBackForCorporate { get; set; }
        public string PfxFileName { get; set; }
        public string PrivatePW { get; set; }
        public string AOUurl { get; set; }
    }

    /// <summary>Answer to a document upload ("true" when accepted).</summary>
    public class ApiApplyUploadResponseDto
    {
        public string Result { get; set; }
        public string LoginNo { get; set; }
    }

    /// <summary>Merchant filing.</summary>
    public class MerchantCreateRequestDto
    {
        public string OrgNo { get; set; }
        public string MerchantNo { get; set; }
        public string TerminalNo { get; set; }
        public string LoginNo { get; set; }
        public string ReportType { get; set; }
        public string BizContent { get; set; }
        public string PfxFileName { get; set; }
        public string PrivatePW { get; set; }
        public string MRCurl { get; set; }
    }

    /// <summary>Answer to a filing.</summary>
    public class MerchantCreateResponseDto
    {
        public string State { get; set; }
        public string SimId { get; set; }
        public string UniqueId { get; set; }
    }

    /// <summary>Authorisation binding of a filed merchant.</summary>
    public class MerchantAuthBindRequestDto
    {
        public string OrgNo { get; set; }
        public string MerchantNo { get; set; }
        public string TerminalNo { get; set; }
        public string SimId { get; set; }
        public string AuthType { get; set; }
        public string AuthContent { get; set; }
        public string PfxFileName { get; set; }
        public string PrivatePW { get; set; }
        public string RABurl { get; set; }
    }

    /// <summary>Answer to a binding.</summary>
    public class MerchantAuthBindResponseDto
    {
        public string State { get; set; }
        public string SimId { get; set; }
    }

    /// <summary>Filing query.</summary>
    public class MerchantQueryRequestDto
    {
        public string OrgNo { get; set; }
        public string MerchantNo { get; set; }
        public string TerminalNo { get; set; }
        public string UniqueId { get; set; }
        public string PfxFileName { get; set; }
        public string PrivatePW { get; set; }
        public string MRQurl { get; set; }
    }

    /// <summary>Answer to a filing query.</summary>
    public class MerchantQueryResponseDto
    {
        public string UniqueId { get; set; }
        public string MerchantNo { get; set; }
        public string TerminalNo { get; set; }
        public string State { get; set; }
    }

    /// <summary>Remit-result notification to check: the posted fields as JSON.</summary>
    public class RemitNotifyRequestDto
    {
        public string CerFileName { get; set; }
        public string Content { get; set; }
    }

    /// <summary>A checked remit-result notification.</summary>
    public class RemitNotifyResponseDto
    {
        public string NoticeType { get; set; }
        public string SuccessFlag { get; set; }
        public string LoginNo { get; set; }
    }

    /// <summary>Small-amount auth notification to check: the posted fields as JSON.</summary>
    public class RemitAuthNotifyRequestDto
    {
        public string CerFileName { get; set; }
        public string Content { get; set; }
    }

    /// <summary>A checked small-amount auth notification.</summary>
    public class RemitAuthNotifyResponseDto
    {
        public string AuthFlag { get; set; }
        public string ContractNo { get; set; }
        public string LoginNo { get; set; }
    }

    /// <summary>Account-application notification to check: the posted fields as JSON.</summary>
    public class ApiApplyNotifyValidRequestDto
    {
        public string CerFileName { get; set; }
        public string Content { get; set; }
    }

    /// <summary>A checked account-application notification.</summary>
    public class ApiApplyNotifyValidResponseDto
    {
        public string ApplyNo { get; set; }
        public string LoginNo { get; set; }
    }

    /// <summary>Account-opening notification: the posted fields.</summary>
    public class CreateAccountNotifyRequestDto
    {
        public Dictionary<string, string> Content { get; set; }
        public string CerFileName { get; set; }
    }

    /// <summary>A read account-opening notification: State "1" opened, "0"/"-1" failed.</summary>
    public class CreateAccountNotifyResponseDto
    {
        public string State { get; set; }
        public string ContractNo { get; set; }
        public string ErrorMsg { get; set; }
    }
}
