using Microsoft.Extensions.Logging;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Enum.User;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.User.Manager;
using QuaviNia.XTime.Wechat.API.User.Public.Dtos;
using SKIT.FlurlHttpClient.Wechat.Api;
using SKIT.FlurlHttpClient.Wechat.Api.Models;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Wechat.API.User;

/// <summary>
/// Public side of the WeChat users.
/// </summary>
public interface IUsersPublicAppService : IApplicationService
{
    Task<IdentityUser> GetWeiChatUser(GetWeiChatUserRequestDto input);
}

/// <summary>
/// The WeChat settings of an application client, kept in its Config JSON.
/// </summary>
public class WechatClientConfig
{
    public string AppId { get; set; }
    public string AppSecret { get; set; }
}

/// <summary>
/// Signs users in with WeChat: the login code becomes an openid at WeChat, and the user of that
/// openid is found or created.
/// </summary>
public class UsersPublicAppService(
    IApplicationClientsRepository applicationClientsRepository,
    IIdentityUserRepository userRepository,
    IdentityUserManager userManager,
    IMysteryCodesRepository mysteryCodesRepository,
    UserRelationshipsManager userRelationshipsManager) : ApplicationService, IUsersPublicAppService
{
    /// <summary>
    /// The user of the WeChat login code; null when WeChat refuses the code. A new user (user name =
    /// openid) is linked to the inviter when the inviter's code names a user.
    /// </summary>
    public virtual async Task<IdentityUser> GetWeiChatUser(GetWeiChatUserRequestDto input)
    {
        var client = await applicationClientsRepository.FindAsync(input.ApplicationClientId).ConfigureAwait(false)
            ?? throw new DataNotExistsErrorException(nameof(input.ApplicationClientId));
        var config = client.Config.Deserialize<WechatClientConfig>() ?? new WechatClientConfig();

        using var wechat = new WechatApiClient(new WechatApiClientOptions { AppId = config.AppId, AppSecret = config.AppSecret });
        var session = await wechat.ExecuteSnsJsCode2SessionAsync(new SnsJsCode2SessionRequest { JsCode = input.Code }).ConfigureAwait(false);
        if (!session.IsSuccessful())
        {
            Logger.LogWarning("WeChat login refused: {ErrorCode} {ErrorMessage}", session.ErrorCode, session.ErrorMessage);
            return null;
        }

        var user = (await userRepository.GetListAsync(userName: session.OpenId).ConfigureAwait(false)).FirstOrDefault();
        if (user != null)
        {
            return user;
        }

        var id = GuidGenerator.Create();
        user = new IdentityUser(id, session.OpenId, $"{id}@abc.com", CurrentTenant.Id);
        user.SetProperty("OpenId", session.OpenId);
        (await userManager.CreateAsync(user).ConfigureAwait(false)).CheckErrors();
        await userManager.AddDefaultRolesAsync(user).ConfigureAwait(false);

        if (!string.IsNullOrEmpty(input.Inviter)
            && (await mysteryCodesRepository.FirstOrDefaultAsync(x => x.Code == input.Inviter).ConfigureAwait(false))?.UserId != null)
        {
            await userRelationshipsManager.CreateAsync(user.Id, input.Inviter, UserRelationshipStatus.Confirmed).ConfigureAwait(false);
        }

        return user;
    }
}
