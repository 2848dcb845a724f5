/*
 * Manages the navigation items of the signed-in user's store: read one, page through, create,
 * edit, delete and move within the tree. Each operation first looks up the current user's store
 * record and fails when it is missing or has an empty StoreId. That StoreId then scopes every
 * query and is stamped on new items, so one store's calls reach only its own navigation. Field
 * values are applied through NavigationsManager and persisted through the navigation repository,
 * and a move also renumbers Sort among the new siblings so the item lands at the requested
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Store.Application.Store.Dtos;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Application.Manager;

namespace QuaviNia.XTime.Store.Application
{
    /// <summary>
    /// 导航栏表AppService
    /// </summary>
    public class NavigationsStoreAppService : StoreAppService, INavigationsStoreAppService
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
        public NavigationsStoreAppService(INavigationsRepository navigationsRepository, IStoreUsersRepository storeUsersRepository, IApplicationClientsRepository applicationClientsRepository, NavigationsManager navigationsManager)
        {
            _navigationsRepository = navigationsRepository;
            _storeUsersRepository = storeUsersRepository;
            _applicationClientsRepository = applicationClientsRepository;
            _navigationsManager = navigationsManager;
        }
        #endregion
        /// <summary>
        /// 根据Id获取信息
        /// </summary>
        public virtual async Task<NavigationsDto> GetAsync(Guid id)
        {
            // Everything in the try block, including the not-found checks below, is caught and
            // rethrown as a single UserFriendlyException with code "GetAsync", so callers cannot
            // tell a missing user store from a missing or foreign item.
            NavigationsDto response = new NavigationsDto();
            try
            {
                Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
                if (storeUser == null)
                {
                    throw new DataNotExistsErrorException("UserStore");
                }
                if (storeUser.StoreId == Guid.Empty)
                {
                    throw new DataNotExistsErrorException("UserStore");
                }
                var model = await _navigationsRepository.GetAsync(id, true).ConfigureAwait(false);
                // An item belonging to another store is treated as not found, so the id alone
                // cannot expose data across stores.
                if (model == null || model.StoreId != storeUser.StoreId)
                {
                    throw new DataNotExistsErrorException("id");
                }
                response = ObjectMapper.Map<Navigations, NavigationsDto>(model);
                return response;
            }
            catch (Exception)
            {
                throw new UserFriendlyException("GetAsync");
            }
        }
        /// <summary>
        /// 获取分页列表
        /// </summary>
        public virtual async Task<PagedResultDto<NavigationsPageResponseDto>> GetPageAsync(NavigationsPageRequestDto input)
        {
            if (input.ApplicationClientId == Guid.Empty)
            {
                throw new ParameterValueErrorException("ApplicationClientId");
            }
            var requestDto = new PagedAndSortedResultRequestDto();
            Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser is null)
            {
                throw new DataNotExistsErrorException("storeUser");
            }
            if (storeUser.StoreId == Guid.Empty)
            {
                throw new DataNotExistsErrorException("StoreId");
            }
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            var navigationQueryable = await _navigationsRepository.GetQueryableAsync().ConfigureAwait(false);
            // Unlike the public listing, the store is taken from the current user rather than the
            // request, and items with IsShow false are not filtered out. ParentId limits the
            // result to one level only when it is neither null nor Guid.Empty.
            IQueryable<Navigations> query = navigationQueryable.Where(x => x.ApplicationClientId == input.ApplicationClientId).Where(x => x.StoreId == storeUser.StoreId).WhereIf(input.ParentId != null && input.ParentId != Guid.Empty, x => x.ParentId == input.ParentId).WhereIf(!string.IsNullOrEmpty(input.Keyword), s => s.Title.Contains(input.Keyword)).OrderByDescending(x => x.Sort);
            // The total is counted before paging so it covers every match, not just the returned
            // page.
            var count = query.Count();
            List<Navigations> data = query.PageBy(requestDto).ToList();
            List<NavigationsPageResponseDto> dtos = ObjectMapper.Map<List<Navigations>, List<NavigationsPageResponseDto>>(data);
            return new PagedResultDto<NavigationsPageResponseDto>(count, dtos);
        }
        /// <summary>
        /// 添加
        /// </summary>
        public virtual async Task<NavigationsCreateResponseDto> InsertAsync(NavigationsCreateDto input)
        {
            Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            if (storeUser.StoreId == Guid.Empty)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            // The StoreId passed here comes from the user's store record, never from the input, so
            // a new item is owned by the caller's store. Building the entity is left to the
            // manager, and saving it to the repository.
            var navigation = await _navigationsManager.CreateAsync(
                storeUser.StoreId,
                input.ApplicationClientId,
                input.ParentId,
                input.Title,
                input.Code,
                input.ICO,
                input.Url,
                input.Parameter,
                input.Permission,
                input.PageFilePath,
                input.TargetType,
                input.IsShow,
                input.IsRecommend,
                input.Highlight,
                input.Meta,
                input.MetaUrl,
                input.SEOTitle,
                input.SEODescription,
                input.SEOKeywords,
                input.Sort).ConfigureAwait(false);
            navigation = await _navigationsRepository.InsertAsync(navigation).ConfigureAwait(false);
            return ObjectMapper.Map<Navigations, NavigationsCreateResponseDto>(navigation);
        }
        /// <summary>
        /// 修改
        /// </summary>
        public virtual async Task<NavigationsUpdateResponseDto> UpdateAsync(Guid id, NavigationsUpdateDto input)
        {
            Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            if (storeUser.StoreId == Guid.Empty)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            // Filtering by both id and StoreId means an id from another store gives the same
            // not-found error as an id that does not exist.
            var navigation = await _navigationsRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
            if (navigation is null)
            {
                throw new DataNotExistsErrorException("navigation");
            }
            // The manager applies the new field values, including ParentId, to the loaded entity
            // before the repository writes it back.
            navigation = await _navigationsManager.UpdateAsync(navigation, input.Title, input.Code, input.ICO, input.Url, input.Parameter, input.Permission, input.PageFilePath, input.ParentId, input.TargetType, input.IsShow, input.IsRecommend, input.Highlight, input.Meta, input.MetaUrl, input.SEOTitle, input.SEODescription, input.SEOKeywords, input.Sort).ConfigureAwait(false);
            navigation = await _navigationsRepository.UpdateAsync(navigation).ConfigureAwait(false);
            return ObjectMapper.Map<Navigations, NavigationsUpdateResponseDto>(navigation);
        }
        /// <summary>
        /// 删除
        /// </summary>
        public virtual async Task DeleteAsync(Guid id)
        {
            Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            if (storeUser.StoreId == Guid.Empty)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            // Deletion is by predicate on id and store, so an id that is unknown or owned by
            // another store deletes nothing and raises no error here.
            await _navigationsRepository.DeleteAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
            return;
        }
        /// <summary>
        /// 更新导航栏位置
        /// </summary>
        public virtual async Task UpdateParentIdAsync(Guid id, NavigationsUpdateParentIdRequestDto input)
        {
            Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            if (storeUser.StoreId == Guid.Empty)
            {
                throw new DataNotExistsErrorException("UserStore");
            }
            Navigations navigation = await _navigationsRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
            if (navigation is null)
            {
                throw new DataNotExistsErrorException("navigation");
            }
            // The manager applies the new parent first. The siblings under that parent, in the
            // same store and application client, are then loaded so the item can be placed at
            // input.Index among them.
            navigation = await _navigationsManager.UpdateParentIdAsync(navigation, input.ParentId).ConfigureAwait(false);
            var sameLayerNavigations = await _navigationsRepository.GetListAsync(
                x =>
                    x.ParentId == input.ParentId && x.StoreId == navigation.StoreId &&
                    x.ApplicationClientId == navigation.ApplicationClientId).ConfigureAwait(false);
            var sameLayerCount = sameLayerNavigations.Count();
            if (sameLayerNavigations.Any())
            {
                // If the moved item was in the loaded list, it is removed and sameLayerCount
                // already includes it. If removal leaves the count unchanged, the item was not
                // there, so the count is raised by one to still include the moved item.
                sameLayerNavigations.Remove(navigation);
                if (sameLayerCount == sameLayerNavigations.Count)
                {
                    sameLayerCount++;
                }
                // The remaining siblings keep their current relative order, highest Sort first,
                // before being renumbered.
                sameLayerNavigations = sameLayerNavigations.OrderByDescending(x => x.Sort).ToList();
                // Sort values run from sameLayerCount down to 1 and lists order by Sort
                // descending, so giving the item sameLayerCount - Index puts it at zero-based
                // position Index. For example, 3 siblings plus the moved item give sameLayerCount
                // 4, and with Index 1 the item gets Sort 3.
                navigation.SetSort(sameLayerCount - input.Index);
                // indexList holds every other value from sameLayerCount down to 1, skipping the
                // one given to the moved item. In the example it is 4, 2, 1, so the siblings in
                // order get 4, 2 and 1 and the item sits second.
                List<int> indexList = new List<int>();
                for (int i = 0; i < sameLayerCount; i++)
                {
                    if (i == input.Index)
                    {
                        continue;
                    }
                    indexList.Add(sameLayerCount - i);
                }
                for (int i = 0; i < indexList.Count; i++)
                {
                    // indexList can hold more entries than there are siblings, for instance when
                    // Index is at or beyond sameLayerCount and nothing is skipped, so assignment
                    // stops once each sibling has a value.
                    if (i >= sameLayerNavigations.Count)
                    {
                        break;
                    }

                    sameLayerNavigations[i].SetSort(indexList[i]);
                }
                // The moved item is added back so its new Sort and parent are written in the same
                // batch update as the renumbered siblings.
                sameLayerNavigations.Add(navigation);
                await _navigationsRepository.UpdateManyAsync(sameLayerNavigations).ConfigureAwait(false);
            }
            // Pending changes of the current unit of work are saved here. This also covers the
            // case with no siblings, where the renumbering block is skipped and no repository
            // update is issued.
            await CurrentUnitOfWork.SaveChangesAsync().ConfigureAwait(false);
            return;
        }
    }
}
