/*
 * Serves the signed-in user's own store: reading its details and categories, applying to open a
 * store, and editing it. Reading and editing find the store through the user's store-user record
 * with Pass status, so a user only reaches a store once that link is approved. An application
 * creates the store and its info record, reusing a soft-deleted info row if one exists. It then
 * creates a store-user link in PendingReview. Editing chooses which principal fields may change
 * from the store's certification status, and then adds any posted categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Store.Manager;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using QuaviNia.XTime.Store.Store.Dtos;
using Volo.Abp;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Data;
using QuaviNia.XTime.Store.Enum.Store;

namespace QuaviNia.XTime.Store.Store 
{
    /// <summary>
    /// 店铺服务
    /// </summary>
    public class StoresStoreAppService : ApplicationService, IStoresStoreAppService
    {
        private readonly IStoresRepository _storesRepository;
        private readonly StoresManager _storesManager;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly StoreUsersManager _storeUsersManager;
        private readonly IStoreCategoriesStoreAppService _storeCategoriesStoreAppService;
        private readonly IStoreCategoriesRepository _storeCategoriesRepository;
        private readonly Site.ICategoriesRepository _categoriesRepository;
        /// <summary>
        /// Used only in InsertAsync to switch off the soft-delete filter while looking up the
        /// store's info row.
        /// </summary>
        private IDataFilter _dataFilter;
        private readonly IStoreInfosRepository _storeInfosRepository;
        private readonly StoreInfosManager _storeInfosManager;
        public StoresStoreAppService(
            IStoresRepository storesRepository, StoresManager storesManager,
            IStoreUsersRepository storeUsersRepository,
            StoreUsersManager storeUsersManager,
            IStoreCategoriesStoreAppService storeCategoriesStoreAppService,
            IStoreCategoriesRepository storeCategoriesRepository,
            Site.ICategoriesRepository categoriesRepository,
            IDataFilter dataFilter,
            IStoreInfosRepository storeInfosRepository,
            StoreInfosManager storeInfosManager)
        {
            _storesRepository = storesRepository;
            _storesManager = storesManager;
            _storeUsersRepository = storeUsersRepository;
            _storeUsersManager = storeUsersManager;
            _storeCategoriesStoreAppService = storeCategoriesStoreAppService;
            _storeCategoriesRepository = storeCategoriesRepository;
            _categoriesRepository = categoriesRepository;
            _dataFilter=dataFilter;
            _storeInfosRepository=storeInfosRepository;
            _storeInfosManager=storeInfosManager;
        }
        /// <summary>
        /// 店铺详情
        /// </summary>
        /// <returns></returns>
        public virtual async Task<StoresDto> GetAsync()
        {
            // Only an approved (Pass) membership counts; a user whose application is still pending
            // is treated as having no store.
            var storeUser=await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId==CurrentUser.Id && x.Status==UserStatus.Pass);
            if (storeUser==null) 
            {
                // Returns an empty DTO rather than an error, so callers must treat default values
                // as "no store".
                return new StoresDto();
            }
            var model=(await _storesRepository.GetListAsync(x=>x.Id==storeUser.StoreId)).FirstOrDefault();
            if (model == null)
            {
                // An approved membership pointing at a missing store is an error, unlike having no
                // membership at all.
                throw new DataNotExistsErrorException(nameof(model));
            }
            var dto = ObjectMapper.Map<Stores, StoresDto>(model);
            // Categories are filled only when link rows exist; otherwise dto.Categories stays as
            // the mapper set it.
            var storeCategories=await _storeCategoriesRepository.GetListAsync(x=>x.StoreId==storeUser.StoreId);
            if (storeCategories.Any()) 
            {
                dto.Categories = new List<StoresDtoCategory>();
                List<Guid> categoryIds=storeCategories.Select(x=>x.CategoryId).ToList();
                // Categories deleted since linking simply drop out, and the result follows
                // repository order rather than link order.
                List<QuaviNia.XTime.Site.Site.Categories> categories =await _categoriesRepository.GetListAsync(x=>categoryIds.Contains(x.Id));
                categories.ForEach(x => {
                    dto.Categories.Add(new StoresDtoCategory() 
                    {
                        Id=x.Id, 
                        Title=x.Title
                    });
                });
            }
            return dto;
        }
        /// <summary>
        /// 店铺入驻申请
        /// </summary>
        /// <param name="input"></param>
        /// <exception cref="UserFriendlyException"></exception>
        public virtual async Task<StoresCreateResponseDto> InsertAsync(StoresCreateDto input)
        {
            // Only an approved membership blocks a new application; a pending one does not, so a
            // user can apply again while an earlier application awaits review.
            var storeUser=await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId==CurrentUser.Id && x.Status==UserStatus.Pass);
            if (storeUser!=null) 
            {
                throw new UserFriendlyException("不能重复入驻", nameof(input.Id));
            }
            // New stores start with both store status and principal certification at
            // PendingReview, with IsTop and IsHot false. Virtual view, share and favorite counts
            // and the sort value start at 0. Phone, email and business hours are stored as JSON,
            // and a null input stays null rather than being serialized.
            var stores = await _storesManager.CreateAsync(input.ChannelId,input.Code,
                input.Name,input.Epithet,
                input.Logo,input.Thumb,input.Image,
                input.Phone==null?null:JsonHelper.SerializeObject(input.Phone),
                input.Email==null?null:JsonHelper.SerializeObject(input.Email),
                input.ProvinceId,input.CityId,input.CountyId,
                input.Longitude,input.Latitude,input.Synopsis,
                StoreStatus.PendingReview,input.BusinessHours==null ? null : JsonHelper.SerializeObject(input.BusinessHours),
                input.Address,input.PrincipalType,PrincipalCertStatus.PendingReview,
                input.PrincipalName,input.PrincipalPhone,input.PrincipalCertName,
                input.SEOTitle,input.SEOKeywords,input.SEODescription,
                input.EstablishmentTime,input.Advantage,false,false,
                input.Score,0,0,0,
                input.MinPrice,input.MaxPrice,input.CarryingCapacity, 0);
            // Saved immediately so that store.Id can be used for the info record and the
            // membership below.
            var store = await _storesRepository.InsertAsync(stores, true);
            // With the filter off, an info row left soft-deleted for this store id is found
            // instead of being duplicated; the filter is restored when the using block ends.
            using (_dataFilter.Disable<ISoftDelete>())
            {
                StoreInfos storeInfo=await _storeInfosRepository.FirstOrDefaultAsync(x=>x.StoreId==store.Id);
                if (storeInfo != null)
                {
                    storeInfo=await _storeInfosManager.UpdateAsync(storeInfo,input.Description,
                        input.Description1,input.Description2,input.Description3,
                        input.Description4,input.Description5,input.Description6,
                        input.Description7,input.Description8,input.Description9,
                        input.Description10);
                    // Clearing the flag revives a soft-deleted row; an active row is unaffected.
                    storeInfo.IsDeleted=false;
                    storeInfo = await _storeInfosRepository.UpdateAsync(storeInfo);
                }
                else
                {
                    // No row exists for this store, so one is created under the current tenant and
                    // saved at once.
                    storeInfo = await _storeInfosManager.CreateAsync(CurrentTenant.Id,store.Id,input.Description,
                        input.Description1,input.Description2,input.Description3,
                        input.Description4,input.Description5,input.Description6,
                        input.Description7,input.Description8,input.Description9,
                        input.Description10);
                    storeInfo = await _storeInfosRepository.InsertAsync(storeInfo, true);
                }
            }
            // The membership starts in PendingReview, so GetAsync and UpdateAsync will not find
            // this store until it is approved. CurrentUser.Id.Value throws if no user is signed
            // in.
            var userStore = await _storeUsersManager.CreateAsync(CurrentUser.Id.Value, store.Id, 
                input.Name, "001", CurrentUser.PhoneNumber,UserStatus.PendingReview);

            return ObjectMapper.Map<Stores, StoresCreateResponseDto>(store);
        }
        /// <summary>
        /// 店铺资料修改
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public virtual async Task<StoresUpdateResponseDto> UpdateAsync(StoresUpdateDto input)
        {
            
            // Uses the same approved-membership lookup as GetAsync, but a missing membership is an
            // error here.
            var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id && x.Status == UserStatus.Pass);
            if (storeUser == null)
            {
                throw new UserFriendlyException("用户不存在", nameof(input.Id));
            }
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == storeUser.StoreId);
            if (store == null)
            {
                throw new UserFriendlyException("店铺不存在", nameof(store));
            }
            // A store whose certification is in Audit cannot be edited at all.
            if (store.PrincipalCertStatus==PrincipalCertStatus.Audit) 
            {
                throw new UserFriendlyException("已实名认证不能修改", nameof(store.PrincipalCertStatus));
            }
            // While certification has failed or is still pending, principal type, name and
            // certification name are taken from the input. In every branch, status, certification
            // status, IsTop, IsHot, score, virtual counters and sort are kept from the stored
            // entity.
            if (store.PrincipalCertStatus == PrincipalCertStatus.Fail || store.PrincipalCertStatus == PrincipalCertStatus.PendingReview)
            {
                store = await _storesManager.UpdateAsync(store, input.Code,
                    input.Name, input.Epithet,
                    input.Logo, input.Thumb, input.Image,
                    JsonHelper.SerializeObject(input.Phone),
                    JsonHelper.SerializeObject(input.Email),
                    input.ProvinceId, input.CityId, input.CountyId,
                    input.Longitude, input.Latitude, input.Synopsis,
                    store.Status, JsonHelper.SerializeObject(input.BusinessHours),
                    input.Address, input.PrincipalType, store.PrincipalCertStatus,
                    input.PrincipalName, input.PrincipalPhone, input.PrincipalCertName,
                    input.SEOTitle, input.SEODescription, input.SEOKeywords,
                    input.EstablishmentTime, input.Advantage, store.IsTop, store.IsHot,
                    store.Score, store.VirtualViewCount, store.VirtualShareCount, store.VirtualFavoriteCount,
                    input.MinPrice, input.MaxPrice, input.CarryingCapacity, store.Sort);
            }
            else
            {
                // For any other certification status, principal type, name and certification name
                // keep their stored values, but principal phone and all other profile fields still
                // come from the input.
                store = await _storesManager.UpdateAsync(store, input.Code,
                    input.Name, input.Epithet,
                    input.Logo, input.Thumb, input.Image,
                    JsonHelper.SerializeObject(input.Phone),
                    JsonHelper.SerializeObject(input.Email),
                    input.ProvinceId, input.CityId, input.CountyId,
                    input.Longitude, input.Latitude, input.Synopsis,
                    store.Status, JsonHelper.SerializeObject(input.BusinessHours),
                    input.Address, store.PrincipalType, store.PrincipalCertStatus,
                    store.PrincipalName, input.PrincipalPhone, store.PrincipalCertName,
                    input.SEOTitle, input.SEODescription, input.SEOKeywords,
                    input.EstablishmentTime, input.Advantage, store.IsTop, store.IsHot,
                    store.Score, store.VirtualViewCount, store.VirtualShareCount, store.VirtualFavoriteCount,
                    input.MinPrice, input.MaxPrice, input.CarryingCapacity, store.Sort);
            }
            // The manager only changes the entity in memory; this call writes it to the store.
            store = await _storesRepository.UpdateAsync(store);
            // Categories are posted only when the list is non-empty, so an empty list leaves the
            // store's existing category links untouched.
            if (input.Categories.Any()) 
            {
                await _storeCategoriesStoreAppService.Insert(new StoreCategoriesCreateDto()
                {
                    StoreId = store.Id, 
                    Categories = input.Categories
                });
            }
            return ObjectMapper.Map<Stores, StoresUpdateResponseDto>(store);
        }
    }
}
