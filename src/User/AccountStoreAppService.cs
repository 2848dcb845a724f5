/*
 * Registers a store manager account from a phone number, password and SMS code. The "__tenant"
 * header and the distributed cache are checked first. Only then are the identity user, its roles,
 * a mystery code and an optional inviter relationship created. No store record is made and nothing
 * is returned. Every check runs before the first write, so a rejected request creates nothing.
 */
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Http;
using Volo.Abp.Caching;

using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.User.Manager;
using QuaviNia.XTime.Site.Common.Admin.Dtos;
using QuaviNia.XTime.Site.Enum.MysteryCode;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.User.Store.Dtos;

namespace QuaviNia.XTime.Store.User
{
    public class AccountStoreAppService : Volo.Abp.Application.Services.ApplicationService, IAccountStoreAppService
    {
        private readonly IIdentityRoleRepository _roleRepository;
        private readonly IMysteryCodesAdminAppService _mysteryCodesAdminAppService;
        private readonly UserRelationshipsManager _userRelationshipsManager;
        private readonly IDistributedCache<string> _cache;
        private readonly IHttpContextAccessor _httpContextAccessor;
        protected IdentityUserManager UserManager { get; }
        protected IIdentityUserRepository _userRepository { get; }

        public AccountStoreAppService(
            IdentityUserManager userManager,
            IIdentityRoleRepository roleRepository,
            IIdentityUserRepository userRepository,
            IMysteryCodesAdminAppService mysteryCodesAdminAppService,
            UserRelationshipsManager userRelationshipsManager,
            IDistributedCache<string> cache,
            IHttpContextAccessor httpContextAccessor)

        {
            UserManager = userManager;
            _cache = cache;
            _roleRepository = roleRepository;
            _userRepository = userRepository;
            _mysteryCodesAdminAppService = mysteryCodesAdminAppService;
            _userRelationshipsManager = userRelationshipsManager;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// 门店管理者管理
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="DataNotExistsErrorException"></exception>
        public virtual async Task RegisterStoreManagerAsync(RegisterStoreManagerRequestDto input)
        {
            RegisterStoreManagerResponseDto response = new RegisterStoreManagerResponseDto();
            // Only whether the header is empty is tested; the user is created under
            // CurrentTenant.Id.
            string tenantId = getTenant();
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new DataNotExistsErrorException(nameof(tenantId));
            }

            // A missing phone, password or code all raise the same exception, naming Phone.
            if (string.IsNullOrEmpty(input.Phone) || string.IsNullOrEmpty(input.Password) || string.IsNullOrEmpty(input.Code))
            {
                throw new DataNotExistsErrorException(nameof(input.Phone));
            }

            // The expected code is read under the trimmed phone. A missing or expired entry gives
            // null, which no non-empty input.Code equals, so VerificationCodeErrorException is
            // thrown.
            string? code = await _cache.GetAsync($"Mobile_Verification_Code_{input.Phone.Trim()}").ConfigureAwait(false);
            if (input.Code != code)
            {
                throw new VerificationCodeErrorException();
            }

            //检查手机号是否已经注册了
            List<IdentityUser> userList = await _userRepository.GetListAsync(
                null,
                int.MaxValue,
                0,
                null,
                false,
                null,
                null,
                null,
                input.Phone.Trim(),
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null)
                .ConfigureAwait(false);
            // Any user returned by the phone-filtered query above counts as already registered,
            // whether or not that phone was confirmed.
            IdentityUser? user = userList.FirstOrDefault();
            if (user != null)
            {
                throw new UserAlreadyRegisterErrorException(nameof(user));
            }

            // Email, Id and UserName each come from a separate GuidGenerator call, so the three
            // values differ. No UnionId property is set.
            string email = GuidGenerator.Create().ToString() + "@abc.com";
            user = new IdentityUser(GuidGenerator.Create(), GuidGenerator.Create().ToString(), email, CurrentTenant.Id);
            // The phone is stored as confirmed, since its SMS code has just been matched.
            user.SetPhoneNumber(input.Phone.Trim(), true);

            //给门店用户赋予门店用户的权限
            IEnumerable<IdentityRole> role = (await _roleRepository.GetListAsync().ConfigureAwait(false)).Where(s => s.Name.ToLower() == "StoreManager".ToLower());
            // Roles named "StoreManager" in any letter case are added. With no match, the user
            // keeps only the defaults added after creation.
            if (role != null && role.Any())
            {
                role.ToList().ForEach(s => user.AddRole(s.Id));
            }
            (await UserManager.CreateAsync(user, input.Password).ConfigureAwait(false)).CheckErrors();
            // CheckErrors on the line above throws when Identity rejects the user, e.g. on
            // password policy. Email and default roles are therefore only applied to a user that
            // was actually created.
            await UserManager.SetEmailAsync(user, email).ConfigureAwait(false);
            await UserManager.AddDefaultRolesAsync(user).ConfigureAwait(false);

            var config = new List<QuaviNia.XTime.Site.Common.Dtos.MysteryCodesConfigDto>();
	   
            // Issues a NormalUser mystery code with an empty config and a DateTime.MaxValue
            // expiry.
            MysteryCodesCreateResponseDto userCodes = await _mysteryCodesAdminAppService.InsertAsync(new MysteryCodesCreateDto
            {
                UserId = user.Id,
                ExpirationDate = DateTime.MaxValue,
                Type = MysteryCodeType.NormalUser,
                Config = config
            }).ConfigureAwait(false);

            // With a non-empty Inviter, the relationship is recorded as Confirmed immediately.
            if (!string.IsNullOrEmpty(input.Inviter))
            {
                QuaviNia.XTime.Site.User.UserRelationships ships = await _userRelationshipsManager.CreateAsync(user.Id, input.Inviter, QuaviNia.XTime.Site.Enum.User.UserRelationshipStatus.Confirmed).ConfigureAwait(false);
            }
        }

        private string getTenant()
        {
            // Null when the header is absent; multiple header values are comma-joined by the
            // StringValues conversion.
            StringValues value = _httpContextAccessor.HttpContext.Request.Headers["__tenant"];
            var tenant = value;
            return tenant;
        }
    }
}
