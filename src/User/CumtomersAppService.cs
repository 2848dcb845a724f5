/*
 * Builds the current customer's profile from three sources. These are the signed-in user from the
 * users service, every store linked to that user through store-customer rows, and the user's
 * mystery code when one exists. Any failure other than an ABP BusinessException is rethrown as a
 * UserFriendlyException logged at Warning level.
 */
namespace QuaviNia.XTime.Store.User
{
    using System;
    using System.Collections.Generic;
	using System.Linq;
    using System.Threading.Tasks;
    using Volo.Abp.Domain.Repositories;
    using QuaviNia.XTime.Site.Common;
    using QuaviNia.XTime.Site.Common.App.Dtos;
    using QuaviNia.XTime.Site.User;
    using QuaviNia.XTime.Site.User.App.Dtos;
    using QuaviNia.XTime.Store.Store;
    using QuaviNia.XTime.Store.Store.App.Dtos;

    public class CumtomersAppService : Volo.Abp.Application.Services.ApplicationService, ICumtomersAppService
    {
        private readonly IStoreCustomersRepository _storeCustomersRepository;
        private readonly IUsersAppService _usersAppService;
        private readonly IStoresRepository _storesRepository;
        private readonly IMysteryCodesAppService _mysteryCodesAppService;
        public CumtomersAppService(
                IStoreCustomersRepository storeCustomersRepository,
                IUsersAppService usersAppService,
                IStoresRepository storesRepository,
                IMysteryCodesAppService mysteryCodesAppService
            )
        {
            _storeCustomersRepository = storeCustomersRepository;
            _usersAppService = usersAppService;
            _storesRepository = storesRepository;
            _mysteryCodesAppService = mysteryCodesAppService;
        }
        
        public virtual async Task<StoreCustomersDto> GetCurrentCumtomerAsync()
        {
            StoreCustomersDto response = new StoreCustomersDto();


            try
            {
                CurrentUserDto? curUser = await _usersAppService.GetCurrentUserAsync().ConfigureAwait(false);
                CurrentUserDto user = curUser;

                response.User = ObjectMapper.Map<CurrentUserDto, StoreCustomerUserDto>(user);

                // 顾客
                var storeCustomersQuery = await _storeCustomersRepository.GetQueryableAsync().ConfigureAwait(false);
                // Keeps only the store-customer rows belonging to the signed-in user.
                storeCustomersQuery = storeCustomersQuery.Where(x => x.UserId == user.Id);

                // 门店
                var storesQuery = await _storesRepository.GetQueryableAsync().ConfigureAwait(false);

                // Joins those rows to stores on StoreId equal to Id and keeps only the store side.
                // A user linked twice to one store therefore gets that store twice in the list.
                var query = storeCustomersQuery.Join(storesQuery,
                    storeCustomers => storeCustomers.StoreId,
                    stores => stores.Id,
                    (storeCustomers, stores) => stores);

                // The query runs here, synchronously; the earlier lines only compose it.
                List<Stores> stores = query.ToList();

                List<StoreCustomersStoreDto> dtoList =
                    ObjectMapper.Map<List<Stores>, List<StoreCustomersStoreDto>>(stores);

                //  增加 靓号卡劵
                MysteryCodesDto mysteryCode = await _mysteryCodesAppService.GetCurrentUserCodeAsync().ConfigureAwait(false);
                // UserCode stays unset when there is no code or its Code is empty.
                if (mysteryCode != null && !string.IsNullOrEmpty(mysteryCode.Code))
                {
                    response.UserCode = mysteryCode.Code;
                }
                response.Stores = dtoList;

                return response;
            }
            catch (Exception ex) when (ex is not Volo.Abp.BusinessException)
            {
                // BusinessException and its subclasses propagate unchanged. Every other exception
                // is wrapped, with the method name as message and the original as inner exception.
                throw new Volo.Abp.UserFriendlyException("GetCurrentCumtomerAsync", innerException: ex, logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
            }
        }
    }
}
