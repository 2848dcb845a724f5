/*
 * Lists, one page at a time, the site categories linked to a given store within a given channel.
 * The store id must be non-empty and belong to an existing store, or an exception is thrown before
 * any category query. Store link rows are joined to the site categories, counted in full, then cut
 * to the requested page and mapped to DTOs.
 */
using Microsoft.AspNetCore.Authorization;
using QuaviNia.XTime.Site.Exceptions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using Microsoft.AspNetCore.Identity;
using QuaviNia.XTime.Store.Store.Public.Dtos;

namespace QuaviNia.XTime.Store.Store
{
    /*
    * 门店栏目服务接口实现(Public）
    */
    public class CategoriesPublicAppService:ApplicationService, ICategoriesPublicAppService
    {
        private readonly ICategoriesRepository _storeCategoriesRepository;
        /// <summary>
        /// Site-qualified repository holding the category records; the unqualified one holds the
        /// per-store links with StoreId and CategoryId.
        /// </summary>
        private readonly Site.ICategoriesRepository _categoriesRepository;
        private readonly IStoresRepository _storesRepository;
        public CategoriesPublicAppService(
            ICategoriesRepository storeCategoriesRepository,
            Site.ICategoriesRepository categoriesRepositor,
            IStoresRepository storesRepository)
        {
            _storeCategoriesRepository = storeCategoriesRepository;
            _categoriesRepository = categoriesRepositor;
            _storesRepository = storesRepository;
        }

        /* GetPage */

        public virtual async Task<PagedResultDto<CategoriesPageDto>> GetPageAsync(CategoriesPageRequestDto input)
        {
            if (input.StoreId == Guid.Empty)
            {
                throw new ParameterValueErrorException(nameof(input.StoreId));
            }

            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId);

            if (store == null)
            {
                throw new DataNotExistsErrorException("store");
            }

            var storeId = store.Id;

            // Only MaxResultCount and SkipCount are set, so the order comes from the query itself.
            var query = new Volo.Abp.Application.Dtos.PagedAndSortedResultRequestDto();
            query.MaxResultCount = input.PageSize;
            query.SkipCount = input.GetSkipCount();
            var queryable = await _storeCategoriesRepository.GetQueryableAsync();
            
            queryable = queryable.Where(x => x.StoreId == storeId);

            var queryable1 = await _categoriesRepository.GetQueryableAsync();
            // Links whose CategoryId matches no category drop out of the inner join; the highest
            // Sort comes first.
            var queryable2 = (from storeCategory in queryable
                              join category in queryable1 on storeCategory.CategoryId equals category.Id
                              where storeCategory.StoreId == storeId && category.ChannelId == input.ChannelId
                              orderby category.Sort descending
                              select category) ;

            // Counted before paging, so 25 matches with PageSize 10 give totalCount 25 and at most
            // 10 items.
            var totalCount = queryable2.Count();
            var items = queryable2.PageBy(query).ToList();
            // Maps the joined category entities, not the link rows.
            var outputItems = ObjectMapper.Map<List<QuaviNia.XTime.Site.Site.Categories>, List<CategoriesPageDto>>(items);
            return new PagedResultDto<CategoriesPageDto>(totalCount, outputItems);
        }
    }
}
