using Volo.Abp.Application.Services;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Store.Grants;

/// <summary>
/// Sign-in of customers through WeChat.
/// </summary>
public interface IGrantAppService : IApplicationService
{
    Task<IdentityUser> GetCustomerForWeChat(Guid applicationClientId, string inviter, string code, Guid storeId);
}
