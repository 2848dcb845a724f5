/*
 * Serves a public, read-only page of visible navigation items. The caller names the store and
 * application client directly instead of having them taken from a signed-in user. Only items
 * flagged IsShow are returned, ordered by Sort from highest to lowest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Store.Application.Public.Dtos;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Application.Manager;

namespace QuaviNia.XTime.Store.Application
{
    /// <summary>
    /// 导航栏表AppService
    /// </summary>
    public class NavigationsPublicAppService : StoreAppService, INavigationsPublicAppService
    {
        /// <summary>
        /// 仓储
        /// </summary>
        private readonly INavigationsRepository _navigationsRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IApplicationClientsRepository _applicationClientsRepository;
        /// <summary>
        /// 导航管理器
        /// </summary>
        private readonly NavigationsManager _navigationsManager;
        #region 构造函数
        public NavigationsPublicAppService(INavigationsRepository navigationsRepository, IStoreUsersRepository storeUsersRepository, IApplicationClientsRepository applicationClientsRepository, NavigationsManager navigationsManager)
        {
            _navigationsRepository = navigationsRepository;
            _storeUsersRepository = storeUsersRepository;
            _applicationClientsRepository = applicationClientsRepository;
            _navigationsManager = navigationsManager;
        }
        #endregion
        /// <summary>
        /// 获取分页列表
        /// </summary>
        public virtual async Task<PagedResultDto<NavigationsPageResponseDto>> GetPageAsync(NavigationsPageRequestDto input)
        {
            // Both ids are required because they scope the query, so an empty Guid for either is
            // rejected before any data access.
            if(input.StoreId == Guid.Empty)
            {
                throw new ParameterValueErrorException("StoreId");
            }
            if (input.ApplicationClientId == Guid.Empty)
            {
                throw new ParameterValueErrorException("ApplicationClientId");
            }
            var requestDto = new PagedAndSortedResultRequestDto();
            // Page size and skip count from the request are carried into the ABP paging request
            // that PageBy uses below.
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            var navigationQueryable = await _navigationsRepository.GetQueryableAsync().ConfigureAwait(false);
            // ParentId narrows the result to one level only when it is neither null nor
            // Guid.Empty, so leaving it out returns items from every level together; the keyword
            // is matched as a substring of Title.
            IQueryable<Navigations> query = navigationQueryable.Where(x => x.StoreId == input.StoreId && x.ApplicationClientId == input.ApplicationClientId && x.IsShow == true).WhereIf(input.ParentId != null && input.ParentId != Guid.Empty, x => x.ParentId == input.ParentId).WhereIf(!string.IsNullOrEmpty(input.Keyword), s => s.Title.Contains(input.Keyword)).OrderByDescending(x => x.Sort);
            // Counting the filtered query before PageBy makes the total cover every match, not
            // only this page.
            var count = query.Count();
            List<Navigations> data = query.PageBy(requestDto).ToList();
            List<NavigationsPageResponseDto> dtos = ObjectMapper.Map<List<Navigations>, List<NavigationsPageResponseDto>>(data);
            return new PagedResultDto<NavigationsPageResponseDto>(count, dtos);
        }
    }
}
