/*
 * Assembles the profile of the signed-in customer: it fetches the current user, then the stores
 * linked to that user through store-customer records, then an optional user code. The user lookup
 * has to succeed before anything else runs. The stores and the code are added on top of that
 * result. Every outcome, including an exception, comes back as a ResponseData rather than as a
 * thrown error.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.User;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// Requires an authenticated caller, because every lookup below depends on the current user.
    /// </summary>
    [Authorize]
    public class CumtomersAppService : ApplicationService, ICumtomersAppService
    {
        private readonly IStoreCustomersRepository _storeCustomersRepository;
        private readonly IUsersAppService _usersAppService;
        private readonly IStoresRepository _storesRepository;
        private readonly IMysteryCodesAppService _mysteryCodesAppService;

        public CumtomersAppService(IStoreCustomersRepository storeCustomersRepository,
            IUsersAppService usersAppService,
            IStoresRepository storesRepository,
            IMysteryCodesAppService mysteryCodesAppService)
        {
            _storeCustomersRepository = storeCustomersRepository;
            _usersAppService = usersAppService;
            _storesRepository = storesRepository;
            _mysteryCodesAppService = mysteryCodesAppService;
        }

        /// <summary>
        /// 获取当前登录的用户信息
        /// </summary>
        /// <returns></returns>
        public virtual async Task<ResponseData<Store.App.Dtos.StoreCustomersDto>> GetCurrentCumtomerAsync()
        {
            var response = new ResponseData<Store.App.Dtos.StoreCustomersDto>();
            // Data is created before any work, so callers get a non-null Data object even when the
            // method returns early or catches an exception.
            response.Data = new App.Dtos.StoreCustomersDto();
            try
            {
                var user = await _usersAppService.GetCurrentUserAsync().ConfigureAwait(false);
                // A failed user lookup passes its own status and message through and stops,
                // leaving Data empty.
                if (user.Status != Enum.ResponseStatus.Success)
                {
                    response.Status = user.Status;
                    response.Message = user.Message;
                    return response;
                }
                response.Data.User = ObjectMapper.Map<Volo.Abp.Identity.IdentityUserDto, App.Dtos.StoreCustomerUserDto>(user.Data);
                // 使用 query 进行连接查询
                var storeCustomersQuery = await _storeCustomersRepository.GetQueryableAsync().ConfigureAwait(false);
                // The filter is applied before the join, so the join yields only stores linked to
                // this user; two link rows for one store would give that store twice.
                storeCustomersQuery = storeCustomersQuery.Where(x => x.UserId == user.Data.Id);
                var storesQuery = await _storesRepository.GetQueryableAsync().ConfigureAwait(false);
                var query = from storeCustomers in storeCustomersQuery
                            join stores in storesQuery on storeCustomers.StoreId equals stores.Id
                            select stores;
                // ToList runs the query synchronously at this point.
                var list = query.ToList();
                var dtoList = ObjectMapper.Map<List<Stores>, List<App.Dtos.StoreCustomersStoreDto>>(list);
                var userCode=await _mysteryCodesAppService.GetCurrentUserCodeAsync().ConfigureAwait(false);
                // The user code is optional: if that lookup fails, UserCode stays unset and the
                // response can still succeed.
                if(userCode.Status == Enum.ResponseStatus.Success)
                {
                    response.Data.UserCode = userCode.Data.Code;
                }
                response.Data.Stores = dtoList;
                // Success is set only after every step has completed.
                response.Status = Enum.ResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // Status is not set here, so it keeps its initial value while Message carries the
                // exception text.
                response.Message = ex.Message;
            }
            return response;
        }
    }
}
