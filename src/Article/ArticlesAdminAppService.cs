/*
 * Publishes an article on behalf of a store in three steps inside one unit of work. First the CMS
 * article service inserts the article itself. Then a store-side row links the new article id to
 * the store, carrying the top, hot and sort values from the input. Finally the channel tag
 * counters for that store and channel are raised for each tag in the CMS response. The store row
 * and the tag counters are written only when the CMS insert returns a response; a null response
 * still completes the unit and is returned as null.
 */
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;
using QuaviNia.XTime.CMS.Admin.Article;
using QuaviNia.XTime.CMS.Article;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.CMS.Article.Admin.Dtos;
using Volo.Abp.Uow;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Common;
using System;
using System.Linq;
using QuaviNia.XTime.Store.Common.Admin.Dtos;
using QuaviNia.XTime.Store.Application;

namespace QuaviNia.XTime.Store.Article
{
    /// <summary>
    /// 文章
    /// </summary>
    public class ArticlesAdminAppService : StoreAppService, IArticlesAdminAppService
    {
        private readonly IStoreArticlesRepository _storeArticlesRepository;
        /// <summary>
        /// The CMS-level article service, a different interface from the IArticlesAdminAppService
        /// this class implements; it performs the actual article insert.
        /// </summary>
        private readonly CMS.Admin.Article.IArticlesAdminAppService _articlesAdminAppService;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IArticlesRepository _articlesRepository;
        private readonly IChannelTagsAdminAppService _channelTagsAdminAppService;
        private readonly UnitOfWorkManager _unitOfWorkManager;
        private readonly ICategoriesAdminAppService _categoriesAdminAppService;

        public ArticlesAdminAppService(IStoreArticlesRepository storeArticlesRepository, CMS.Admin.Article.IArticlesAdminAppService articlesAdminAppService, IStoreUsersRepository storeUsersRepository, IArticlesRepository articlesRepository, IChannelTagsAdminAppService channelTagsAdminAppService, ICategoriesAdminAppService categoriesAdminAppService, UnitOfWorkManager unitOfWorkManager)
        {
            _storeArticlesRepository = storeArticlesRepository;
            _articlesAdminAppService = articlesAdminAppService;
            _storeUsersRepository = storeUsersRepository;
            _articlesRepository = articlesRepository;
            _channelTagsAdminAppService = channelTagsAdminAppService;
            _categoriesAdminAppService = categoriesAdminAppService;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// 发布文章
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<ArticlesCreateResponseDto> CreateAsync(Guid storeId, ArticlesCreateDto input)
        {
            // Passing true as requiresNew starts a fresh unit of work even though the method is
            // already marked [UnitOfWork], so the three writes below commit together when this
            // inner unit completes.
            using (var uow = _unitOfWorkManager.Begin(new AbpUnitOfWorkOptions(), true))
            {
                // The response supplies both the new article id and the tag list used below, so
                // tags are counted as the CMS service returned them, not as they appear in the
                // input.
                ArticlesCreateResponseDto response = await _articlesAdminAppService.InsertAsync(input).ConfigureAwait(false);

                if (response != null)
                {
                    // autoSave: true flushes this row to the database right away, within the
                    // still-open unit, so it is written before the tag counters are touched.
                    await _storeArticlesRepository.InsertAsync(new Articles(CurrentTenant.Id, storeId, response.Id, input.IsTop, input.IsHot, input.Sort), autoSave: true).ConfigureAwait(false);

                    // 添加栏目标签
                    await _channelTagsAdminAppService.InsertAsync(new ChannelTagsCreateDto()
                    {
                        TenantId = CurrentTenant.Id,
                        ChannelId = input.ChannelId,
                        StoreId = storeId,
                        Tags = response.TagList.Select(x => new ChannelTagsCreateDtoTag()
						{
							Id = x.Id,
							Name = x.Name
						}).ToList()
					}).ConfigureAwait(false);
                }

                // The unit is completed before the using block disposes it, so its writes are kept.
                await uow.CompleteAsync().ConfigureAwait(false);
                // Returned only after CompleteAsync, so callers receive the response once every
                // write has been committed.
                return response;
            }

        }
    }
}
