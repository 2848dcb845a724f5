/*
 * Holds the dependencies and the write operations of the store customer service; the read queries
 * use the same repositories. Each operation resolves the caller's store for a channel through the
 * store-user service and throws UserNotInAnyStoreErrorException when there is none, so the store
 * Id used afterwards never comes from the request. UpdateAsync hands the change to
 * StoreCustomersManager within that store. CreateStoreInviteCodeAsync issues a mystery code whose
 * configuration carries the store Id.
 */
using System;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Exceptions;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using QuaviNia.XTime.Store.Store.Manager;
using Microsoft.Extensions.Primitives;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Timing;
using SKIT.FlurlHttpClient.Wechat.Api.Models;
using Volo.Abp.Guids;
using QuaviNia.XTime.Store.User;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Common.Dtos;
using Volo.Abp.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using QuaviNia.XTime.Site.User;
using Volo.Abp.Domain.Repositories;
using System.Collections.Generic;




namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// 门店顾客管理应用服务
    /// </summary>
    public partial class StoreCustomersStoreAppService : ApplicationService,IStoreCustomersStoreAppService
    {

        /// <summary>
        /// Repositories for customer records, identity users, stores and inviter relationships,
        /// which the query methods also read.
        /// </summary>
        private readonly IStoreCustomersRepository _storeCustomersRepository;
        private readonly IUsersRepository _identityUserRepository;
        private readonly IStoresRepository _storesRepository;
        private readonly IUserRelationshipsRepository _userRelationshipRepository;


        /// <summary>
        /// 门店顾客管理管理器
        /// </summary>
        private readonly StoreCustomersManager _storeCustomersManager;
        /// <summary>
        /// Issues the invite codes returned by CreateStoreInviteCodeAsync.
        /// </summary>
        private readonly IMysteryCodesPublicAppService _mysteryCodesPublicAppService;
        /// <summary>
        /// Resolves the calling user and their store for a channel; every operation calls it before
        /// touching data.
        /// </summary>
        private readonly IStoreUsersStoreAppService _storeUsersStoreAppService;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StoreCustomersStoreAppService(IStoreCustomersRepository storeCustomersRepository, IUsersRepository identityUserRepository, IStoresRepository storesRepository, IUserRelationshipsRepository userRelationshipRepository, StoreCustomersManager storeCustomersManager, IMysteryCodesPublicAppService mysteryCodesPublicAppService, IStoreUsersStoreAppService storeUsersStoreAppService)
        {
            // Dependencies are only stored here, with no checks, so a missing registration
            // surfaces at first use.
            _storeCustomersRepository = storeCustomersRepository;
            _identityUserRepository = identityUserRepository;
            _storesRepository = storesRepository;
            _userRelationshipRepository = userRelationshipRepository;



            _storeCustomersManager = storeCustomersManager;
            _mysteryCodesPublicAppService = mysteryCodesPublicAppService;
            _storeUsersStoreAppService = storeUsersStoreAppService;
        }


        /// <summary>
        /// 修改门店顾客信息
        /// </summary>
        /// <param name="userId">当前用户</param>
        /// <param name="input">修改请求</param>
        public virtual async Task<StoreCustomersUpdateResponseDto> UpdateAsync(Guid userId, StoreCustomersUpdateDto input)
        {
            //检查用户是否属于某个门店
            var userStore = await _storeUsersStoreAppService.GetCurrentUserAsync(input.ChannelId);
            // The store is taken from the caller, not from the input, which confines the update to
            // the caller's store.
            if(userStore.Store == null)
            {
                //用户不属于任何一个门店
                throw new UserNotInAnyStoreErrorException(nameof(userStore.Store.Id));
            }

            // userId names the customer to change. The manager receives it with the caller's store
            // Id and the new name and number, and its returned customer record is mapped into the
            // response.
            var storeCustomer =await _storeCustomersManager.UpdateAsync(userId , userStore.Store.Id , input.CustomerName , input.CustomerNo);

            return ObjectMapper.Map<Customers, StoreCustomersUpdateResponseDto>(storeCustomer);
        }


        /// <summary>
        /// 生成门店用户邀请码
        /// </summary>
        /// <param name="channelId">渠道Id</param>
        /// <returns>生成门店用户邀请码响应</returns>
        public virtual async Task<StoreInviteCodeCreateResponseDto> CreateStoreInviteCodeAsync(Guid channelId)
        {
            StoreInviteCodeCreateResponseDto response= new StoreInviteCodeCreateResponseDto();
            //检查用户是否属于某个门店
            var userStore = await _storeUsersStoreAppService.GetCurrentUserAsync(channelId);
            // Without a store there is nothing to bind the invite code to, so the same exception
            // stops the call before any code is created.
            if(userStore.Store == null)
            {
                //用户不属于任何一个门店
                throw new UserNotInAnyStoreErrorException(nameof(userStore.Store.Id));
            }

            //生成门店用户邀请码

            List<MysteryCodesConfigDto> Config = new();
            //设置门店Id
            Config.Add(new MysteryCodesConfigDto
            { 
                Key = "StoreId",
                Value = userStore.Store.Id.ToString(),
            });

            //插入神秘码
            var code = await _mysteryCodesPublicAppService.InsertNormalAsync(new QuaviNia.XTime.Site.Common.Public.Dtos.MysteryCodesCreateDto
            {
                Config = Config
            });

            // Only the generated code string is returned; the store Id travels in the
            // configuration sent with the insert, under the key StoreId, not in the response.
            response.Code = code.Code;

            return response;
        }


    }
}
