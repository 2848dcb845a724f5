/*
 * Provides store-scoped advert operations for the signed-in user, built on a site-level advert
 * admin service. Each method first finds the caller's store-user row by user id. Select, update
 * and delete then load the store-advert link row for the advert id and require its store to match
 * the caller's store before calling the admin service. Create calls the admin service first and
 * then writes a link row for the new advert, while paging joins adverts with link rows filtered to
 * the caller's store. A failed check or a non-success admin response raises a BusinessException
 * with a short code.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Uow;
using QuaviNia.XTime.Site.Advert;
using QuaviNia.XTime.Site.Advert.Admin.Dtos;
using QuaviNia.XTime.Site.Advert.Dictionary.Dtos;
using QuaviNia.XTime.Store.Advert.Store.Dtos;
using QuaviNia.XTime.Store.Shop.Store.Dtos;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Adcert
{
    /// <summary>
    /// Requires an authenticated caller, because every method looks up the store-user row by
    /// CurrentUser.Id.
    /// </summary>
    [Authorize]
    public class AdvertsStoreAppService : StoreAppService,Advert.IAdvertsStoreAppService
    {

        /// <summary>
        /// Store-user rows map a user id to the store that user acts for.
        /// </summary>
        private readonly Store.IStoreUsersRepository _storeUsersRepository;
        /// <summary>
        /// Link rows record which store owns which advert id, and they are the only source for
        /// ownership checks.
        /// </summary>
        private readonly Advert.IStoreAdvertsRepository _storeAdvertsRepository;
        /// <summary>
        /// Site-level service that holds the advert records and returns results wrapped with a
        /// status and data.
        /// </summary>
        private readonly Site.Advert.IAdvertsAdminAppService _advertsAdminAppService;
        /// <summary>
        /// Read directly only by paging, where it is joined with the link rows.
        /// </summary>
        private readonly Advert.IAdvertsRepository _advertsRepository;
        public AdvertsStoreAppService(
          Store.IStoreUsersRepository storeUsersRepository,
          Advert.IStoreAdvertsRepository storeAdvertsRepository,
          Site.Advert.IAdvertsAdminAppService advertsAdminAppService,
          Advert.IAdvertsRepository advertsRepository)
        {
            _storeUsersRepository = storeUsersRepository;
            _storeAdvertsRepository = storeAdvertsRepository;
            _advertsAdminAppService = advertsAdminAppService;
            _advertsRepository = advertsRepository;
        }

        /// <summary>
        /// 明細
        /// </summary>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<AdvertsDto> SelectAsync(Guid id)
        {
            // If the user has several store-user rows, the first one returned is used. If there
            // are none, the caller is not a store user and is rejected.
            var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id)).FirstOrDefault();
            if (storeUser == null)
            {
                throw new BusinessException("StoreUser");
            }
            // An advert with no link row belongs to no store, so it is rejected here before any
            // ownership comparison.
            var storeAdverts = await _storeAdvertsRepository.FirstOrDefaultAsync(x => x.AdvertId == id);
            if (storeAdverts == null)
            {
                throw new BusinessException("StoreArticle");
            }
            // For example, if the caller's store is A and the link row says B, the exception is
            // thrown before the admin service is called.
            if (storeUser.StoreId != storeAdverts.StoreId)
            {
                throw new BusinessException("Store");
            }
            // The advert data is returned only when the status is Success.
            var responseAdvert = await _advertsAdminAppService.GetAsync(id);
            if (responseAdvert.Status == ResponseStatus.Success)
            {
                return responseAdvert.Data;
            }
            else
            {
                throw new BusinessException("StoreUser");
            }
        }

        /// <summary>
        /// 刪除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<ResponseData<AdvertsDeleteResponseDto>> DeleteAsync(Guid id)
        {
            var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id)).FirstOrDefault();
            if (storeUser == null)
            {
                throw new BusinessException("StoreUser");
            }
            // These are the same three checks as in select, and they must pass before anything is
            // deleted.
            var storeAdvert = await _storeAdvertsRepository.FirstOrDefaultAsync(x => x.AdvertId == id);
            if (storeAdvert == null)
            {
                throw new BusinessException("StoreArticle");
            }
            if (storeUser.StoreId != storeAdvert.StoreId)
            {
                throw new BusinessException("Store");
            }
            // The advert is deleted in the site service first. The link row is removed only after
            // success, so a failed delete leaves ownership unchanged.
            var response = await _advertsAdminAppService.DeleteAsync(id);
            if(response.Status== ResponseStatus.Success)
            {
                await _storeAdvertsRepository.DeleteAsync(storeAdvert);
                return response;
            }
            else
             throw new BusinessException("Store");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<AdvertsUpdateResponseDto> UpdateAsync(Guid id, AdvertsUpdateDto input)
        {
            // Update repeats the store-user, link-row and ownership checks before the advert is
            // changed.
            var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id)).FirstOrDefault();
            if (storeUser == null)
            {
                throw new BusinessException("StoreUser");
            }
            var storeArticle = await _storeAdvertsRepository.FirstOrDefaultAsync(x => x.AdvertId == id);
            if (storeArticle == null)
            {
                throw new BusinessException("StoreArticle");
            }
            if (storeUser.StoreId != storeArticle.StoreId)
            {
                throw new BusinessException("Store");
            }
            // As in select and delete, a non-success response from the site service is an error.
            var response = await _advertsAdminAppService.UpdateAsync(id, input);
            if(response.Status== ResponseStatus.Success)
            {
                return response.Data;
            }
            else
             throw new BusinessException("Store");

        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<AdvertsCreateResponseDto> CreateAsync(AdvertsCreateDto input)
        {
            // Only the store-user row is needed here, because no advert exists yet whose ownership
            // could be checked.
            var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id)).FirstOrDefault();
            if (storeUser == null)
            {
                throw new BusinessException("StoreUser");
            }
            var response = await _advertsAdminAppService.InsertAsync(input);
            if(response.Status== ResponseStatus.Success)
            {
                // The link row is written only after the site service reports success, so a failed
                // insert leaves no store record and is reported as an error.
                await _storeAdvertsRepository.InsertAsync(new Advert.Adverts(CurrentTenant.Id, storeUser.StoreId, response.Data.Id));
            }
            else
             throw new BusinessException("Store");

            // Returns the created advert data, whose Id is the one stored in the new link row.
            return response.Data;

        }

        /// <summary>
        /// 分頁
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<PagedResultDto<AdvertsPageDto>> GetPageAsync(AdvertsPageRequestDto input)
        {
            var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id)).FirstOrDefault();
            if (storeUser == null)
            {
                throw new BusinessException("StoreUser");
            }
            // Only skip, take and sorting are copied. Sorting is a dynamic LINQ string such as
            // "Name asc"; without it the order falls back to newest Id first.
            PagedAndSortedResultRequestDto pagedAndSorted = new()
            {
                SkipCount = input.SkipCount,
                MaxResultCount = input.MaxResultCount,
                Sorting = input.Sorting,
            };
            // Both queryables are composed into one joined query, so adverts without a link row
            // for the caller's store never appear.
            var query = await _advertsRepository.GetQueryableAsync();
            var query2 = await _storeAdvertsRepository.GetQueryableAsync();
            var query3 = from a in query
                         join u in query2 on a.Id equals u.AdvertId
                         where u.StoreId == storeUser.StoreId
                         select a;

            // For example, SkipCount 20, MaxResultCount 10 and a null Sorting give rows 21 to 30
            // ordered by Id descending. ToList runs the query at this point.
            var list = query3.OrderBy(pagedAndSorted.Sorting ?? "Id desc").PageBy(pagedAndSorted.SkipCount, pagedAndSorted.MaxResultCount).ToList();

            // The count runs as a second query on the unpaged join, so TotalCount is all of the
            // store's adverts, not the page size.
            var totalCount= query3.LongCount();

            // The page's advert entities are mapped to page DTOs, while TotalCount comes from the
            // separate count.
            return new PagedResultDto<AdvertsPageDto>()
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<System.Collections.Generic.List<Site.Advert.Adverts>, System.Collections.Generic.List<AdvertsPageDto>>(list)
            };

        }
    }
}
