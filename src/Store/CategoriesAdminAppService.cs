/*
 * Keeps per-store category usage counts in step with content that gains or loses categories. Each
 * path loads the store's category rows by StoreId and a set of category ids, changes
 * ContentQuantity in memory, and writes the changed rows back with UpdateManyAsync. Removed ids
 * lower the count, which never goes below zero. Added ids raise the count, and any added id with
 * no row for that store gets a new row from the manager, starting at 1, inserted in one batch.
 * UpdateAsync runs the removal path before the addition path, while CreateAsync and DeleteAsync
 * each run just one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Application;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using QuaviNia.XTime.Store.Store.Manager;

namespace QuaviNia.XTime.Store.Store
{
    public class CategoriesAdminAppService : StoreAppService, ICategoriesAdminAppService
    {

        /// <summary>
        /// Source and sink for the store-category rows; every query adds a StoreId filter, so only
        /// the input store's rows change.
        /// </summary>
        private readonly ICategoriesRepository _categoriesRepository;
        /// <summary>
        /// Used only to build rows for added ids that the store does not have yet; those rows are
        /// then inserted through the repository.
        /// </summary>
        private readonly CategoriesManager _categoriesManager;

        public CategoriesAdminAppService(ICategoriesRepository categoriesRepository, CategoriesManager categoriesManager)
        {
            _categoriesRepository = categoriesRepository;
            _categoriesManager = categoriesManager;
        }
        public async Task UpdateAsync(CategoryUpdateDto input)
        {
            if (input.OldCategoryIds.Any())
            {
                // Old ids with no matching row are skipped; the removal path never creates rows.
                var storeCategories = await _categoriesRepository.GetListAsync(x => x.StoreId == input.StoreId && input.OldCategoryIds.Contains(x.CategoryId)).ConfigureAwait(false);
                if (storeCategories.Any())
                {
                    storeCategories.ForEach(x => {
                        // Floor at zero: a row at 3 becomes 2, and a row already at 0 stays at 0
                        // instead of going negative.
                        x.ContentQuantity = x.ContentQuantity > 0 ? x.ContentQuantity - 1 : 0;
                    });
                    await _categoriesRepository.UpdateManyAsync(storeCategories).ConfigureAwait(false);
                }
            }

            if (input.NewCategoryIds.Any())
            {
                // The query returns each matching row once, so an id listed twice in
                // NewCategoryIds still raises that row's count by only 1.
                var storeCategories = await _categoriesRepository.GetListAsync(x => x.StoreId == input.StoreId && input.NewCategoryIds.Contains(x.CategoryId)).ConfigureAwait(false);
                if (storeCategories.Any())
                {

                    storeCategories.ForEach(x => {
                        x.ContentQuantity = x.ContentQuantity + 1;
                    });
                    await _categoriesRepository.UpdateManyAsync(storeCategories).ConfigureAwait(false);
                }
                //正常情况下，input.NewCategoryIds 数量和storeCategories数量一致，当不一致的时候,以去重形式给商家类别表创建商家类别
                var existIds = storeCategories.Select(x => x.CategoryId).ToList();
                // Distinct stops duplicate ids from creating two rows for one category. For
                // example, with NewCategoryIds [A, B, B] and only A stored at 2, A becomes 3 and a
                // single B row is created with a count of 1.
                var notExist = input.NewCategoryIds.Where(x => !existIds.Contains(x)).Distinct().ToList();
                if (notExist.Any())
                {
                    var notExistList = new List<Categories>();
                    foreach (var category in notExist)
                    {
                        // The 1 is the starting count for the content being added, and
                        // CurrentTenant.Id ties the new row to the calling tenant.
                        notExistList.Add(await _categoriesManager.CreateAsync(CurrentTenant.Id, input.StoreId, category, 1).ConfigureAwait(false));
                    }
                    // The insert runs once, after every missing entity has been built.
                    await _categoriesRepository.InsertManyAsync(notExistList).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Same steps as the addition half of UpdateAsync, with no decrement first.
        /// </summary>
        public async Task CreateAsync(CategoryCreateDto input)
        {
            if (input.NewCategoryIds.Any())
            {
                var storeCategories = await _categoriesRepository.GetListAsync(x => x.StoreId == input.StoreId && input.NewCategoryIds.Contains(x.CategoryId)).ConfigureAwait(false);
                if (storeCategories.Any())
                {
                    storeCategories.ForEach(x => {
                        x.ContentQuantity = x.ContentQuantity + 1;
                    });
                    await _categoriesRepository.UpdateManyAsync(storeCategories).ConfigureAwait(false);
                }
                //正常情况下，input.NewCategoryIds 数量和storeCategories数量一致，当不一致的时候,以去重形式给商家类别表创建商家类别
                var existIds = storeCategories.Select(x => x.CategoryId).ToList();
                var notExist = input.NewCategoryIds.Where(x => !existIds.Contains(x)).Distinct().ToList();
                if (notExist.Any())
                {
                    var notExistList = new List<Categories>();
                    foreach (var category in notExist)
                    {
                        notExistList.Add(await _categoriesManager.CreateAsync(CurrentTenant.Id, input.StoreId, category, 1).ConfigureAwait(false));
                    }
                    await _categoriesRepository.InsertManyAsync(notExistList).ConfigureAwait(false);
                }

            }
        }

        /// <summary>
        /// Same steps as the removal half of UpdateAsync; ids that have no row for the store are
        /// ignored.
        /// </summary>
        public async Task DeleteAsync(CategoryDeleteDto input)
        {
            if (input.OldCategoryIds.Any())
            {
                var storeCategories = await _categoriesRepository.GetListAsync(x => x.StoreId == input.StoreId && input.OldCategoryIds.Contains(x.CategoryId)).ConfigureAwait(false);
                if (storeCategories.Any())
                {
                    storeCategories.ForEach(x=> {
                        x.ContentQuantity = x.ContentQuantity > 0?x.ContentQuantity-1:0;
                    });
                    await _categoriesRepository.UpdateManyAsync(storeCategories).ConfigureAwait(false);
                }
            }
        }
    }



}
