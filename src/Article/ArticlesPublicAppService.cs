/*
 * Serves the store-facing view of shared articles and adds each store's own top, hot and sort
 * values, plus tags in the list. The detail call takes the article from the other article service,
 * then looks up a store link row for it and that store's id, logo and name. The page call joins
 * store link rows to articles in one query and narrows the result by store, channel, flags,
 * category and title keyword. It then counts and pages the query and fills in store values and
 * tags with two further reads limited to the page's article ids.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Caching;
using Volo.Abp.Uow;
using QuaviNia.XTime.CMS.Article;

namespace QuaviNia.XTime.Store.Article
{
    /// <summary>
    /// 文章应用
    /// </summary>
    public class ArticlesPublicAppService : StoreAppService, IArticlesPublicAppService
    {
        /// <summary>
        /// Store link rows, each pairing a StoreId with an ArticleId and carrying that store's
        /// IsTop, IsHot and Sort values.
        /// </summary>
        private readonly IStoreArticlesRepository _storeArticlesRepository;
        /// <summary>
        /// The other article service, from which SelectAsync reads the base article detail before
        /// store values are added.
        /// </summary>
        private readonly XTime.Article.IArticlesPublicAppService _articlesPublicAppService;
        private readonly Store.IStoreUsersRepository _storeUsersRepository;
        private readonly IArticlesRepository _articlesRepository;
        private readonly IArticleCategoriesRepository _articlesCategoriesRepository;
        private readonly Store.IStoresRepository _storesRepository;
        private readonly CMS.Article.IArticleTagsRepository _articlesTagsRepository;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="storeArticlesRepository"></param>
        /// <param name="articlesPublicAppService"></param>
        public ArticlesPublicAppService(
            IStoreArticlesRepository storeArticlesRepository,
            XTime.Article.IArticlesPublicAppService articlesPublicAppService,
            Store.IStoreUsersRepository storeUsersRepository,
            IArticlesRepository articlesRepository,
            IArticleCategoriesRepository articleCategoriesRepository,
            Store.IStoresRepository storesRepository,
            CMS.Article.IArticleTagsRepository articlesTagsRepository)
        {
            _storeArticlesRepository = storeArticlesRepository;
            _articlesPublicAppService = articlesPublicAppService;
            _storeUsersRepository = storeUsersRepository;
            _articlesRepository = articlesRepository;
            _articlesCategoriesRepository = articleCategoriesRepository;
            _storesRepository = storesRepository;
            _articlesTagsRepository = articlesTagsRepository;
        }

        /// <summary>
        /// C端详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<Public.Dtos.ArticlesDto> SelectAsync(Guid id)
        {
            var articleDto = await _articlesPublicAppService.GetAsync(id);
            var dto = ObjectMapper.Map<CMS.Article.Public.Dtos.ArticlesDto, Public.Dtos.ArticlesDto>(articleDto);
            if (articleDto != null)
            {
                // Matches on article id alone, so when several stores link the same article,
                // whichever row comes first supplies the flags and the store.
                var storeArticle = await _storeArticlesRepository.FirstOrDefaultAsync(x => x.ArticleId == articleDto.Id);
                if (storeArticle != null)
                {
                    dto.IsTop = storeArticle.IsTop;
                    dto.IsHot = storeArticle.IsHot;
                    dto.Sort = storeArticle.Sort;
                    var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == storeArticle.StoreId);
                    // When no store row is found, dto.Store keeps whatever value the mapping gave
                    // it.
                    if (store != null)
                    {
                        dto.Store = new Public.Dtos.ArticlesDtoStore()
                        {
                            Id = store.Id,
                            Logo = store.Logo,
                            Name = store.Name
                        };
                    }
                }
            }
            return dto;
        }

        /// <summary>
        /// C端列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<PagedResultDto<Public.Dtos.ArticlesPageDto>> GetPageAsync(Public.Dtos.ArticlesPageRequestDto input)
        {
            // Turns the request's page size and its own GetSkipCount into the skip/take form that
            // PageBy uses.
            var input2 = new PagedAndSortedResultRequestDto()
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount(),
            };

            var articles2 = await _articlesRepository.GetQueryableAsync();
            var articles1 = await _storeArticlesRepository.GetQueryableAsync();
            // This is an inner join, so an article with no link row for the requested store is
            // dropped; the later First lookup relies on this. The flag filters apply only when a
            // value is given, so a null IsTop returns both top and non-top articles.
            var articles = articles1.Join(
                articles2,
                storeArticle => storeArticle.ArticleId,
                article => article.Id,
                (storeArticle, article) => new { storeArticle, article })
                .Where(x => x.storeArticle.StoreId == input.StoreId && x.article.ChannelId == input.ChannelId)
                .WhereIf(input.IsTop != null, x => x.storeArticle.IsTop == input.IsTop)
                .WhereIf(input.IsHot != null, x => x.storeArticle.IsHot == input.IsHot)
                .OrderByDescending(x => x.storeArticle.Sort)
                .Select(x => x.article);

            // A null or empty category id means no category filter; otherwise each article is
            // joined to its category rows and kept where one matches.
            if (input.CategoryId != null && input.CategoryId != Guid.Empty)
            {
                var category2 = await _articlesCategoriesRepository.GetQueryableAsync();
                var category1 = articles.Join(category2, x => x.Id, x => x.ArticleId, (x, y) => new { article = x, category = y });
                articles = category1.Where(x => (Guid?)x.category.CategoryId == input.CategoryId).Select(x => x.article);
            }


            articles = articles
                .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Title.Contains(input.Keyword));

            // The count runs on the filtered query before paging, so the total covers all matches.
            // For example, with 45 matches, SkipCount 40 and MaxResultCount 20, the list holds 5
            // rows and the total is 45.
            var count = articles.Count();
            var resultList = articles.PageBy(input2).ToList();
            var list = ObjectMapper.Map<List<CMS.Article.Articles>, List<Public.Dtos.ArticlesPageDto>>(resultList);//返回值格式转换

            if (list.Any())
            {
                var articleIds = resultList.Select(x => x.Id).ToList();
                // The store's own top, hot and sort values are kept on its link rows.
                var storeArticles = articles1.Where(x => x.StoreId == input.StoreId && articleIds.Contains(x.ArticleId)).ToList();
                // Every listed article passed the join with a link row for this store, so First
                // finds one; it would throw only if that row were missing by now.
                list.ForEach(x => { var storeArticle = storeArticles.First(s => s.ArticleId == x.Id); x.IsTop = storeArticle.IsTop; x.IsHot = storeArticle.IsHot; x.Sort = storeArticle.Sort; });
                var _articleTags2 = await _articlesTagsRepository.GetQueryableAsync();
                var _articleTags1 = _articleTags2.Where(articleTag => articleIds.Contains(articleTag.ArticleId));
                // Reads all tag pairs for the page's articles in one flat query, then groups them
                // per article in memory below.
                var tags = _articleTags1.Select(articleTag => new { Id = articleTag.ArticleId, Tag = new { Id = articleTag.TagId, Name = articleTag.TagName } }).ToList();

                if (tags.Any())
                {
                    // An article with no tag rows gets an empty list here, while a page with no
                    // tags at all keeps Tags as mapped.
                    list.ForEach(x => x.Tags = tags.Where(s => s.Id == x.Id).Select(s => new CMS.Article.Public.Dtos.ArticlesPageDtoTag() { Id = s.Tag.Id, Name = s.Tag.Name }).ToList());
                }
            }
            return new PagedResultDto<Public.Dtos.ArticlesPageDto>(count, list);//返回
        }
    }
}
