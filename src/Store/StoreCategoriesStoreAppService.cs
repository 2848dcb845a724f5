/*
 * Replaces the whole category list of a store for the calling user. Insert checks the caller's
 * store memberships, deletes every existing category row of the target store, then inserts one row
 * per submitted category under the current tenant. The unit of work wraps the delete and insert so
 * they commit together.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Store.Dtos;   
using Volo.Abp.Content;
using QuaviNia.XTime.Store.Store.Manager;
using QuaviNia.XTime.Store.Exceptions;
using Volo.Abp.Uow;
using Microsoft.EntityFrameworkCore;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// 商家分类表：商家操作 API 实现
    /// </summary>
    public class StoreCategoriesStoreAppService : StoreAppService, IStoreCategoriesStoreAppService
    {
        private readonly IStoreCategoriesRepository _storeCategoriesRepository;
        private readonly StoreCategoriesManager _storeCategoriesManager;
        private readonly IStoreUsersRepository _storeUsersRepository;

        public StoreCategoriesStoreAppService(
            IStoreCategoriesRepository storeCategoriesRepository, StoreCategoriesManager storeCategoriesManager, IStoreUsersRepository storeUsersRepository)
        {
            _storeCategoriesRepository = storeCategoriesRepository;
            _storeCategoriesManager = storeCategoriesManager;
            _storeUsersRepository = storeUsersRepository;
        }

        [UnitOfWork]
        public async Task Insert(StoreCategoriesCreateDto input)
        {
            // A store user sets only the categories of a store they belong to; the admin store
            // jobs, whose callers are no store users, set them for the store they create or edit.
            var storeUsers = await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            // Callers with no store-user rows pass unchecked; a member of stores A and B who asks
            // for store C is rejected.
            if (storeUsers.Any() && !storeUsers.Any(x => x.StoreId == input.StoreId))
            {
                throw new UserNotInTheStoreErrorException(nameof(input.StoreId));
            }
            var storeCategoryQueryable = await _storeCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);
            var olds = storeCategoryQueryable.Where(x => x.StoreId == input.StoreId).AsNoTracking().ToList();
            // Deletion runs before the empty check below, so a null or empty Categories list
            // clears the store's categories entirely; true asks the repository to save at once.
            await _storeCategoriesRepository.DeleteManyAsync(olds, true).ConfigureAwait(false);
            // 保存新分类
			if (input.Categories == null || !input.Categories.Any()) return;
			// Names are not de-duplicated: a name repeated in Categories becomes a separate row
			// each time.
			var newCategories = input.Categories.Select(category => new StoreCategories(CurrentTenant.Id, input.StoreId, category)).ToList();
			await _storeCategoriesRepository.InsertManyAsync(newCategories).ConfigureAwait(false);
        }
    }
}
