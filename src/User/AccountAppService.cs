/*
 * Registers a new store customer. It validates the request and the "__tenant" header, confirms the
 * store exists, and checks the SMS code against the distributed cache. It then rejects a phone
 * that is already confirmed on another account. After that it creates the identity user, its
 * mystery code, an optional inviter relationship and the store-customer record. Every check runs
 * before the first write, so a rejected request creates nothing. One GUID supplies the user's id,
 * user name, email prefix and UnionId.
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
using Volo.Abp.Data;

using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.User.Manager;
using QuaviNia.XTime.Site.Common.Admin.Dtos;
using QuaviNia.XTime.Site.Enum.MysteryCode;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.User.App.Dtos;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.Manager;
using Volo.Abp.Uow;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.User
{
    public class AccountAppService : Volo.Abp.Application.Services.ApplicationService, IAccountAppService
    {
        private readonly IIdentityRoleRepository _roleRepository;
        private readonly IMysteryCodesAdminAppService _mysteryCodesAdminAppService;
        private readonly UserRelationshipsManager _userRelationshipsManager;
        private readonly IDistributedCache<string> _cache;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStoresRepository _storesRepository;
        private readonly IStoreCustomersRepository _storeCustomersRepository;
        private readonly StoreCustomersManager _storeCustomersManager;
        protected IdentityUserManager UserManager { get; }
        protected IIdentityUserRepository _userRepository { get; }

        public AccountAppService(
            IdentityUserManager userManager,
            IIdentityRoleRepository roleRepository,
            IIdentityUserRepository userRepository,
            IMysteryCodesAdminAppService mysteryCodesAdminAppService,
            UserRelationshipsManager userRelationshipsManager,
            IDistributedCache<string> cache,
            IHttpContextAccessor httpContextAccessor,
            IStoresRepository storesRepository,
            IStoreCustomersRepository storeCustomersRepository,
            StoreCustomersManager storeCustomersManager)

        {
            UserManager = userManager;
            _cache = cache;
            _roleRepository = roleRepository;
            _userRepository = userRepository;
            _mysteryCodesAdminAppService = mysteryCodesAdminAppService;
            _userRelationshipsManager = userRelationshipsManager;
            _httpContextAccessor = httpContextAccessor;
            _storesRepository = storesRepository;
            _storeCustomersRepository = storeCustomersRepository;
            _storeCustomersManager = storeCustomersManager;
        }

        /// <summary>
        /// 门店顾客 注册
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="ParameterValueErrorException"></exception>
        public virtual async Task<RegisterStoreCustomerResponseDto> RegisterCustomerAsync(RegisterStoreCustomerRequestDto input)
        {
            // Only whether the header is empty is tested; the user is created under
            // CurrentTenant.Id, not under this string.
            string tenantId = getTenant();
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ParameterValueErrorException(nameof(tenantId));
            }

            if (string.IsNullOrEmpty(input.Phone))
            {
                throw new ParameterValueErrorException(nameof(input.Phone));
            }
            if (string.IsNullOrEmpty(input.Password))
            {
                throw new ParameterValueErrorException(nameof(input.Password));
            }
            if (string.IsNullOrEmpty(input.Code))
            {
                throw new ParameterValueErrorException(nameof(input.Code));
            }

            // A default Guid is rejected before any repository query runs.
            if(input.StoreId == Guid.Empty)
            {
                throw new ParameterValueErrorException(nameof(input.StoreId));
            }

            Stores? store = await _storesRepository
                .FirstOrDefaultAsync(x =>
                    x.Id == input.StoreId)
                .ConfigureAwait(false);
            // An unknown store id raises the same exception type as an empty one, both naming
            // StoreId.
            if (store == null)
            {
                throw new ParameterValueErrorException(nameof(input.StoreId));
            }

            // The expected code is looked up under the trimmed phone, e.g. " 123 " gives key
            // Mobile_Verification_Code_123. A missing or expired entry returns null, which a
            // non-empty input.Code never equals, so the request fails. input.Code itself is
            // compared untrimmed.
            string? code = await _cache.GetAsync($"Mobile_Verification_Code_{input.Phone.Trim()}").ConfigureAwait(false);
            if (input.Code != code)
            {
                throw new ParameterValueErrorException(nameof(input.Code));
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
            // The repository query above filters only by the trimmed phone, fetching up to
            // int.MaxValue rows from offset 0. Only a match whose phone is confirmed counts as a
            // duplicate, so an unconfirmed account with the same phone does not block
            // registration.
            IdentityUser? user = userList.Where(x => x.PhoneNumberConfirmed == true).FirstOrDefault();
            if (user != null)
            {
                throw new DataAlreadyExistsErrorException(nameof(user));
            }

            var tempId = GuidGenerator.Create();
            string email = tempId.ToString() + "@abc.com";
            user = new IdentityUser(tempId, tempId.ToString(), email, CurrentTenant.Id);
            user.SetPhoneNumber(input.Phone.Trim(), true);
            user.SetProperty("UnionId", tempId.ToString());

            //给门店用户赋予门店用户的权限
            IEnumerable<IdentityRole> role = (await _roleRepository.GetListAsync().ConfigureAwait(false)).Where(s => s.Name.ToLower() == "StoreCustomer".ToLower());
            // Names are lower-cased on both sides, so any casing of "StoreCustomer" matches. With
            // no match, the user only gets the default roles added after creation.
            if (role != null && role.Any())
            {
                role.ToList().ForEach(s => user.AddRole(s.Id));
            }
            (await UserManager.CreateAsync(user, input.Password).ConfigureAwait(false)).CheckErrors();
            // CheckErrors on the line above throws if Identity rejects the user, for example on
            // password policy. In that case the email, roles, code and store link are never
            // applied.
            await UserManager.SetEmailAsync(user, email).ConfigureAwait(false);
            await UserManager.AddDefaultRolesAsync(user).ConfigureAwait(false);

            var config = new List<QuaviNia.XTime.Site.Common.Dtos.MysteryCodesConfigDto>();
	    
            // The code is issued as NormalUser with an empty config and DateTime.MaxValue expiry,
            // so it never reaches an expiry date.
            MysteryCodesCreateResponseDto userCodes = await _mysteryCodesAdminAppService.InsertAsync(new MysteryCodesCreateDto
            {
                UserId = user.Id,
                ExpirationDate = DateTime.MaxValue,
                Type = MysteryCodeType.NormalUser,
                Config = config
            }).ConfigureAwait(false);

            // A null or empty Inviter skips this; otherwise the relationship is stored as
            // Confirmed at once.
            if (!string.IsNullOrEmpty(input.Inviter))
            {
                QuaviNia.XTime.Site.User.UserRelationships ships = await _userRelationshipsManager.CreateAsync(user.Id, input.Inviter, QuaviNia.XTime.Site.Enum.User.UserRelationshipStatus.Confirmed).ConfigureAwait(false);
            }
            // The last argument is a fresh random GUID string. autoSave is false, so the row is
            // written when the surrounding unit of work saves.
            Customers storeCustomer = await _storeCustomersManager.CreateAsync(user.Id, store.Id,user.Name,Guid.NewGuid().ToString()).ConfigureAwait(false);
            await _storeCustomersRepository.InsertAsync(storeCustomer,false).ConfigureAwait(false);


            return new RegisterStoreCustomerResponseDto
            {
                Id = user.Id
            };
        }

        /// <summary>
        /// Returns the "__tenant" request header. The StringValues-to-string conversion gives null
        /// when the header is absent and comma-joins multiple values.
        /// </summary>
        private string getTenant()
        {
            StringValues value = _httpContextAccessor.HttpContext.Request.Headers["__tenant"];
            var tenant = value;
            return tenant;
        }
    }
}
