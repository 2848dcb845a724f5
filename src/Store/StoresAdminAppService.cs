/*
 * Handles admin-side create, read, page and update operations for stores. Each store is spread
 * over three kinds of records: the main Stores row, a StoreInfos row keyed by StoreId that holds
 * Description through Description10, and store-category link rows whose titles come from the site
 * categories repository. GetAsync merges the info row and category titles back into one DTO, while
 * GetPageAsync reads only Stores rows. Writes build or change entities through the two managers
 * and then persist them through the repositories, saving the store before its categories and info
 * row because both carry its Id.
 */
using AutoMapper;
using AutoMapper.Internal.Mappers;
using AutoMapper.QueryableExtensions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using QuaviNia.XTime.Store.Store.Dtos;
using QuaviNia.XTime.Store.Store.Manager;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// 门店（基本信息表，没有分表db）
    /// (主要包括入驻申请的、企业门店的和直营门店3部分)
    /// </summary>
    public class StoresAdminAppService : ApplicationService, IStoresAdminAppService
    {
        private readonly IStoresRepository _storesRepository;  //门店仓储接口
        private readonly StoresManager _storesManager;          //管理器
        private readonly IStoreCategoriesRepository _storeCategoriesRepository;
        /// <summary>
        /// Site-level category repository, read only to turn the CategoryId values of a store's
        /// links into Id and Title pairs.
        /// </summary>
        private readonly Site.ICategoriesRepository _categoriesRepository;

        /// <summary>
        /// Writes store-category links for a store; used by both InsertAsync and the full
        /// UpdateAsync.
        /// </summary>
        private readonly IStoreCategoriesStoreAppService _storeCategoriesStoreAppService;


        /// <summary>
        /// Holds at most the one extension row this service looks up per store, found by StoreId
        /// rather than by its own Id.
        /// </summary>
        private readonly IStoreInfosRepository _storeInfosRepository;
        private readonly StoreInfosManager _storeInfosManager;

        /// <summary>
        /// Used only in the full UpdateAsync, to switch off the soft-delete filter while looking up
        /// the info row.
        /// </summary>
        private IDataFilter _dataFilter;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public StoresAdminAppService(
            IStoresRepository storesRepository,
            StoresManager storesManager,
            IStoreCategoriesRepository storeCategoriesRepository
            , Site.ICategoriesRepository categoriesRepository,
            IStoreCategoriesStoreAppService storeCategoriesStoreAppService,
            IStoreInfosRepository storeInfosRepository,
            StoreInfosManager storeInfosManager,
            IDataFilter dataFilter)
        {
            _storesRepository = storesRepository;
            _storesManager = storesManager;
            _storeCategoriesRepository = storeCategoriesRepository;
            _categoriesRepository = categoriesRepository;
            _storeCategoriesStoreAppService = storeCategoriesStoreAppService;
            _storeInfosRepository = storeInfosRepository;
            _storeInfosManager = storeInfosManager;
            _dataFilter = dataFilter;
        }
        /// <summary>
        /// 根据id查询
        /// </summary>
        public virtual async Task<StoresDto> GetAsync(Guid id)
        {
            // Looks the store up by Id; a missing store is reported as an error rather than
            // returned as null.
            var model = await _storesRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (model == null)
            {
                throw new DataNotExistsErrorException(nameof(model));
            }
            // The mapped DTO carries only Stores columns; the description and category fields are
            // filled in by the steps below.
            var dto = ObjectMapper.Map<Stores, StoresDto>(model);
           var info= await _storeInfosRepository.FirstOrDefaultAsync(x => x.StoreId == id).ConfigureAwait(false);
            // A store with no info row keeps whatever description values the mapping produced
            // instead of failing.
            if(info != null)
            {
                dto.Description = info.Description;
                dto.Description1 = info.Description1;
                dto.Description2 = info.Description2;
                dto.Description3 = info.Description3;
                dto.Description4 = info.Description4;
                dto.Description5 = info.Description5;
                dto.Description6 = info.Description6;
                dto.Description7 = info.Description7;
                dto.Description8 = info.Description8;
                dto.Description9 = info.Description9;
                dto.Description10 = info.Description10;
            }

            // Reads the link rows first, then loads the matching categories in one query through
            // the Contains filter over their ids.
            var storeCategories = await _storeCategoriesRepository.GetListAsync(x => x.StoreId == id).ConfigureAwait(false);
            // Categories is only replaced when links exist, so a store without any keeps the value
            // set by the mapping. Titles are added in the order the categories query returns them,
            // not the link order.
            if (storeCategories.Any())
            {
                dto.Categories = new List<StoresDtoCategory>();
                var categoryIds = storeCategories.Select(x => x.CategoryId).ToList();
                var categories = await _categoriesRepository.GetListAsync(x => categoryIds.Contains(x.Id)).ConfigureAwait(false);
                categories.ForEach(x => dto.Categories.Add(new StoresDtoCategory() { Id = x.Id, Title = x.Title }));
            }

            return dto;
        }
        /// <summary>
        /// 查询
        /// </summary>
        public virtual async Task<PagedResultDto<StoresPageDto>> GetPageAsync(StoresPageRequestDto input)
        {
            // This first instance only holds TotalCount until the final result is built with the
            // mapped items.
            var output = new PagedResultDto<StoresPageDto>();
            // Converts the request's page size and skip count into the request type that PageBy
            // expects. No sorting is set, so rows come back in the query's natural order.
            var input1 = new PagedAndSortedResultRequestDto
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount()
            };
            var query = await _storesRepository.GetQueryableAsync().ConfigureAwait(false);
            // The channel filter is applied on every call, so paging never mixes stores from
            // different channels.
            query = query.Where(stores => stores.ChannelId == input.ChannelId);
            // Each WhereIf adds its condition only when the matching input field has a value. For
            // example, a request with only Status set filters on channel and status alone.
            query = query.WhereIf(input.CountyId.HasValue, x => x.CountyId.Equals(input.CountyId));
            query = query.WhereIf(input.CityId.HasValue, x => x.CityId.Equals(input.CityId));
            query = query.WhereIf(input.ProvinceId.HasValue, x => x.ProvinceId.Equals(input.ProvinceId));
            query = query.WhereIf(input.Status.HasValue, x => x.Status == input.Status);
            query = query.WhereIf(input.IsTop.HasValue, x => x.IsTop == input.IsTop);
            query = query.WhereIf(input.IsHot.HasValue, x => x.IsHot == input.IsHot);
            query = query.WhereIf(input.PrincipalCertStatus.HasValue, x => x.PrincipalCertStatus == input.PrincipalCertStatus);
            query = query.WhereIf(input.PrincipalType.HasValue, x => x.PrincipalType == input.PrincipalType);
            // The keyword is matched as a substring of the store name; an empty or null keyword
            // adds no filter.
            query = query.WhereIf(!string.IsNullOrEmpty(input.Keyword),
                x => x.Name.Contains(input.Keyword));
            // Both null and Guid.Empty mean no category filter; otherwise the link table is joined
            // and only stores linked to that category are kept.
            if (input.CategoryId != null && input.CategoryId != Guid.Empty)
            {
                var storeCategoriesQuery = await _storeCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);
                query = from stores in query
                        join category in storeCategoriesQuery on stores.Id equals category.StoreId
                        where category.CategoryId == input.CategoryId
                        select stores;
            }

            // Counts the filtered rows before paging, so TotalCount is the full match count. For
            // example, 35 matches with PageSize 10 give TotalCount 35 but at most 10 items.
            output.TotalCount = query.Count();
            var list = query.PageBy(input1).ToList();
            var dtos = ObjectMapper.Map<List<Stores>, List<StoresPageDto>>(list);
            output = new PagedResultDto<StoresPageDto>(output.TotalCount, dtos);
            return output;
        }
        /// <summary>
        /// 创建门店
        /// </summary>
        public virtual async Task<StoresCreateResponseDto> InsertAsync(StoresCreateDto input)
        {
            // Phone, Email and BusinessHours are serialized to JSON strings here, so the entity
            // stores them as text; the remaining fields are passed through unchanged.
            var store = await _storesManager.CreateAsync(
                input.ChannelId,
                input.Code,
                input.Name,
                input.Epithet,
                input.Logo,
                input.Thumb,
                    input.Image,
                JsonHelper.SerializeObject(input.Phone),
                JsonHelper.SerializeObject(input.Email),
                    input.ProvinceId,
                    input.CityId,
                    input.CountyId,
                    input.Longitude,
                    input.Latitude,
                    input.Synopsis,
                    input.Status,
                    JsonHelper.SerializeObject(input.BusinessHours),
                    input.Address,
                    input.PrincipalType,
                    input.PrincipalCertStatus,
                    input.PrincipalName,
                    input.PrincipalPhone,
                    input.PrincipalCertName,
                    input.SEOTitle,
                    input.SEOKeywords,
                    input.SEODescription,
                    input.EstablishmentTime,
                    input.Advantage,
                    input.IsTop,
                    input.IsHot,
                    input.Score,
                    input.VirtualViewCount,
                    input.VirtualShareCount,
                    input.VirtualFavoriteCount,
                    input.MinPrice,
                    input.MaxPrice,
                    input.CarryingCapacity,
                    input.Sort
            ).ConfigureAwait(false);
            // Saved with autoSave true so the store row is written before the category links and
            // info row that point at store.Id are inserted.
            store = await _storesRepository.InsertAsync(store, true).ConfigureAwait(false);
            //保存分类
            await _storeCategoriesStoreAppService.Insert(
                new QuaviNia.XTime.Store.Store.Dtos.StoreCategoriesCreateDto()
                { StoreId = store.Id, Categories = input.Categories }).ConfigureAwait(false);


            //插入扩展信息
            var storeInfo = await _storeInfosManager.CreateAsync(CurrentTenant.Id, store.Id,
                input.Description,
                    input.Description1,
                    input.Description2,
                    input.Description3,
                    input.Description4,
                    input.Description5,
                    input.Description6,
                    input.Description7,
                    input.Description8,
                    input.Description9,
                    input.Description10
                ).ConfigureAwait(false);
            storeInfo = await _storeInfosRepository.InsertAsync(storeInfo, true).ConfigureAwait(false);
            // The response is mapped from the store entity only, so the saved info row and
            // categories are not part of it.
            return ObjectMapper.Map<Stores, StoresCreateResponseDto>(store);
        }
        /// <summary>
        /// 更新
        /// </summary>
        [Volo.Abp.Uow.UnitOfWork]
        public virtual async Task<StoresUpdateResponseDto> UpdateAsync(Guid id, StoresUpdateDto input)
        {
            // The full update needs an existing store; an unknown id raises the same not-exists
            // error as GetAsync.
            var model = await _storesRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            var store = model;
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(store));
            }
            // Phone, Email and BusinessHours are serialized to JSON the same way as on create
            // before being handed to the manager.
            store = await _storesManager.UpdateAsync(store,
                input.Code,
                input.Name,
                input.Epithet,
                input.Logo,
                input.Thumb,
                    input.Image,
                JsonHelper.SerializeObject(input.Phone),
                JsonHelper.SerializeObject(input.Email),
                    input.ProvinceId,
                    input.CityId,
                    input.CountyId,
                    input.Longitude,
                    input.Latitude,
                    input.Synopsis,
                    input.Status,
                    JsonHelper.SerializeObject(input.BusinessHours),
                    input.Address,
                    input.PrincipalType,
                    input.PrincipalCertStatus,
                    input.PrincipalName,
                    input.PrincipalPhone,
                    input.PrincipalCertName,
                    input.SEOTitle,
                    input.SEODescription,
                    input.SEOKeywords,
                    input.EstablishmentTime,
                    input.Advantage,
                    input.IsTop,
                    input.IsHot,
                    input.Score,
                    input.VirtualViewCount,
                    input.VirtualShareCount,
                    input.VirtualFavoriteCount,
                    input.MinPrice,
                    input.MaxPrice,
                    input.CarryingCapacity,
                    input.Sort
            ).ConfigureAwait(false);
            // Category links are only written when the input lists at least one category; an empty
            // list leaves the existing links untouched through this method.
            store = await _storesRepository.UpdateAsync(store).ConfigureAwait(false);
            //保存分类
            if (input.Categories.Any())
            {
                await _storeCategoriesStoreAppService.Insert(
                new QuaviNia.XTime.Store.Store.Dtos.StoreCategoriesCreateDto()
                { StoreId = store.Id, Categories = input.Categories }).ConfigureAwait(false);
            }



            //更新扩展信息
            using (_dataFilter.Disable<ISoftDelete>())
            {
                // With the soft-delete filter off, this lookup also finds an info row that was
                // soft-deleted, so it gets reused instead of a second row being created for the
                // same store.
                var storeInfo = await _storeInfosRepository.FirstOrDefaultAsync(x => x.StoreId == store.Id).ConfigureAwait(false);
                if (storeInfo != null)
                {
                    storeInfo = await _storeInfosManager.UpdateAsync(
                        storeInfo,
                        input.Description,
                        input.Description1,
                        input.Description2,
                        input.Description3,
                        input.Description4,
                        input.Description5,
                        input.Description6,
                        input.Description7,
                        input.Description8,
                        input.Description9,
                        input.Description10
                    ).ConfigureAwait(false);
                    // Clears the soft-delete flag so an info row found while the filter was off
                    // becomes visible again after the update.
                    storeInfo.IsDeleted = false;
                    storeInfo = await _storeInfosRepository.UpdateAsync(storeInfo).ConfigureAwait(false);
                }
                else
                {
                    // Runs only when the store has no info row at all, deleted or not. The new row
                    // is built the same way as on create.
                    storeInfo = await _storeInfosManager.CreateAsync(CurrentTenant.Id, store.Id,
                      input.Description,
                          input.Description1,
                          input.Description2,
                          input.Description3,
                          input.Description4,
                          input.Description5,
                          input.Description6,
                          input.Description7,
                          input.Description8,
                          input.Description9,
                          input.Description10
                     ).ConfigureAwait(false);
                    storeInfo = await _storeInfosRepository.InsertAsync(storeInfo, true).ConfigureAwait(false);
                }
            }
            // Like the create response, this is mapped from the store entity alone.
            return ObjectMapper.Map<Stores, StoresUpdateResponseDto>(store);
        }
        /// <summary>
        /// 更新
        /// </summary>
        [Volo.Abp.Uow.UnitOfWork]
        [Microsoft.AspNetCore.Mvc.HttpPut("api/app/stores-admin/{id}/images")]
        public virtual async Task<StoresUpdateResponseDto> UpdateAsync(Guid id, string thumb, string image)
        {
            // Changes only the two image fields of the store and leaves every other column as it
            // is.
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (store == null)
                throw new DataNotExistsErrorException(nameof(store));
            // The image is set before the thumb; both are written in a single repository update.
            store.SetImage(image);
            store.SetThumb(thumb);
            store = await _storesRepository.UpdateAsync(store).ConfigureAwait(false);
            return ObjectMapper.Map<Stores, StoresUpdateResponseDto>(store);
        }
        /// <summary>
        /// 更新热款状态
        /// </summary>
        public virtual async Task UpdateIsHotAsync(Guid id, StoresIsHotUpdateDto input)
        {
            // Loads the store, lets the manager apply the new IsHot value and saves it. No DTO is
            // returned.
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (store == null)
                throw new DataNotExistsErrorException(nameof(store));
            store = await _storesManager.UpdateIsHotAsync(store, input.IsHot).ConfigureAwait(false);
            store = await _storesRepository.UpdateAsync(store).ConfigureAwait(false);
        }
        /// <summary>
        /// 更新置项状态
        /// </summary>
        public virtual async Task UpdateIsTopAsync(Guid id, StoresIsTopUpdateDto input)
        {
            // Same load, manager change and save sequence as UpdateIsHotAsync, applied to the
            // IsTop flag.
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (store == null)
                throw new DataNotExistsErrorException(nameof(store));
            store = await _storesManager.UpdateIsTopAsync(store, input.IsTop).ConfigureAwait(false);
            store = await _storesRepository.UpdateAsync(store).ConfigureAwait(false);
        }
    }
}
