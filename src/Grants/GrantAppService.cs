/*
 * Signs a customer in through an external login code and, where possible, ties that customer to a
 * store. The user service resolves the code, together with the application client and the inviter,
 * to an identity user; if no user comes back, null is returned and nothing else happens. When a
 * store id is given, a store customer record is created only if that store exists. Otherwise a
 * non-empty inviter is looked up as a code whose "StoreId" config entry names the store. The
 * resolved user is returned whether or not a store link was made.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using QuaviNia.XTime.Store.Store.Manager;
using Volo.Abp.Identity;
using QuaviNia.XTime.Wechat.API.User;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Wechat.API.User.Public.Dtos;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Common.Public.Dtos;
using QuaviNia.XTime.Site.Exceptions;
using System.Linq;
using QuaviNia.XTime.Site.Common.Dtos;

namespace QuaviNia.XTime.Store.Grants
{
    /// <summary>
    /// 授权服务
    /// </summary>
    public class GrantAppService: StoreAppService, IGrantAppService
    {
        private readonly ILogger<GrantAppService> _logger;
        private readonly IUsersPublicAppService _userPublicAppService;
        private readonly StoreCustomersManager _storeCustomersManager;
        private readonly IMysteryCodesPublicAppService _mysteryCodesAppService;
        private readonly IStoresRepository _storesRepository;

        public GrantAppService(ILogger<GrantAppService> logger, StoreCustomersManager storeCustomersManager, IMysteryCodesPublicAppService mysteryCodesAppService, IUsersPublicAppService userPublicAppService, IStoresRepository storesRepository)
        {
            _logger = logger;
            _storeCustomersManager = storeCustomersManager;
            _mysteryCodesAppService = mysteryCodesAppService;
            _userPublicAppService = userPublicAppService;
            _storesRepository = storesRepository;
        }

		/// <summary>
		/// 微信客户登陆
		/// </summary>
		/// <param name="applicationClientId"></param>
		/// <param name="inviter"></param>
		/// <param name="code"></param>
		/// <param name="storeId"></param>
		/// <returns></returns>
		public async Task<IdentityUser> GetCustomerForWeChat(Guid applicationClientId, string inviter, string code, Guid storeId)
        {
            IdentityUser response = null;

            IdentityUser user = await _userPublicAppService.GetWeiChatUser(new GetWeiChatUserRequestDto
            {
                ApplicationClientId = applicationClientId,
                Code = code,
                Inviter = inviter
            }).ConfigureAwait(false);

            // A user with an empty id is treated the same as no user.
            if (user == null || user.Id == Guid.Empty)
            {
                return response;
            }

            // 指定门店
            if (storeId != Guid.Empty)
            {
                Stores store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == storeId).ConfigureAwait(false);

                // An unknown store id is skipped without an error, and the user is still returned.
                if (store != null)
                {
                    await _storeCustomersManager.CreateAsync(user.Id, storeId, user.Name, Guid.NewGuid().ToString()).ConfigureAwait(false);
                }
            }
            // 门店逻辑
            else if (!string.IsNullOrEmpty(inviter))
            {
                MysteryCodesDto mysteryCode = await _mysteryCodesAppService.GetAsync(inviter).ConfigureAwait(false);

                if (mysteryCode == null || string.IsNullOrEmpty(mysteryCode.Code))
                {
                    // Unlike an unknown store id, a missing or empty code throws, which ends the
                    // sign-in even though the user was already resolved.
                    throw new DataNotExistsErrorException(nameof(mysteryCode));
                }

                // Only the first entry whose key is exactly "StoreId" is used; the == comparison
                // is case-sensitive.
                MysteryCodesConfigDto store = mysteryCode.Config.Where(x => x.Key == "StoreId").FirstOrDefault();

                if (store != null && !string.IsNullOrEmpty(store.Value))
                {
                    // If the value does not parse, storeIdGuid stays Guid.Empty and the check
                    // below skips the link; for example, a value of "abc" links nothing.
                    Guid.TryParse(store.Value, out Guid storeIdGuid);

                    if (storeIdGuid != Guid.Empty)
                    {
                        await _storeCustomersManager.CreateAsync(user.Id, storeIdGuid, user.Name, Guid.NewGuid().ToString()).ConfigureAwait(false);
                    }
                }
            }

            response = user;

            return response;
        }
    }
}
