// Stand-in for WeChat's server behind SKIT.FlurlHttpClient.Wechat.Api (not served): the mini
// program login (sns/jscode2session) turns a login code into the user's openid. Here the openid is
// computed from the app id and the code, so one code always names one user of one app.
using System.Security.Cryptography;
using System.Text;

namespace SKIT.FlurlHttpClient.Wechat.Api
{
    /// <summary>Settings of a WeChat API client: the app's id and secret.</summary>
    public class WechatApiClientOptions
    {
        public string AppId { get; set; }
        public string AppSecret { get; set; }
    }

    /// <summary>A client of WeChat's API for one app.</summary>
    public class WechatApiClient(WechatApiClientOptions options) : IDisposable
    {
        public WechatApiClientOptions Credentials { get; } = options;

        public void Dispose()
        {
        }
    }

    /// <summary>An answer of WeChat's API: errcode 0 is success.</summary>
    public abstract class WechatApiResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public bool IsSuccessful() => ErrorCode == 0;
    }

    /// <summary>The sns calls of the client.</summary>
    public static class WechatApiClientExecuteSnsExtensions
    {
        /// <summary>
        /// sns/jscode2session: checks the app's credentials and the code as WeChat does (41002/41004
        /// missing app id/secret, 41008 missing code) and answers the openid computed from the app
        /// id and the code.
        /// </summary>
        public static Task<Models.SnsJsCode2SessionResponse> ExecuteSnsJsCode2SessionAsync(this WechatApiClient client, Models.SnsJsCode2SessionRequest request, CancellationToken cancellationToken = default)
        {
            var appId = client.Credentials.AppId;
            var response = new Models.SnsJsCode2SessionResponse();
            if (string.IsNullOrEmpty(appId)) { response.ErrorCode = 41002; response.ErrorMessage = "appid missing"; }
            else if (string.IsNullOrEmpty(client.Credentials.AppSecret)) { response.ErrorCode = 41004; response.ErrorMessage = "appsecret missing"; }
            else if (string.IsNullOrWhiteSpace(request.JsCode)) { response.ErrorCode = 41008; response.ErrorMessage = "missing code"; }
            else
            {
                response.OpenId = "o" + Digest($"openid:{appId}:{request.JsCode}")[..27];
            }
            return Task.FromResult(response);
        }

        private static string Digest(string text)
            => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Replace('+', '-').Replace('/', '_').TrimEnd('=');
    }
}

namespace SKIT.FlurlHttpClient.Wechat.Api.Models
{
    /// <summary>sns/jscode2session request: the login code from wx.login.</summary>
    public class SnsJsCode2SessionRequest
    {
        public string JsCode { get; set; }
    }

    /// <summary>sns/jscode2session answer.</summary>
    public class SnsJsCode2SessionResponse : WechatApiResponse
    {
        public string OpenId { get; set; }
    }
}
