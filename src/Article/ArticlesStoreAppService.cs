/*
 * Manages one store's view of CMS articles by resolving the caller's store from the current user's
 * store-user row. Each operation checks that the article's store link row belongs to that store,
 * then hands the shared article data to the CMS admin article service. The top, hot and sort
 * values stay on the store's own link row. Create, update and delete also pass old and new
 * category ids and channel tags to the categories and channel tags services so the store's records
 * for this article follow the change. The paging query joins link rows to article rows and filters
 * them in LINQ.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Threading;
using Volo.Abp.Uow;
using QuaviNia.XTime.CMS.Admin.Article;
using QuaviNia.XTime.CMS.Article;
using QuaviNia.XTime.CMS.Article.Admin.Dtos;
using QuaviNia.XTime.CMS.Enum.Article;
using QuaviNia.XTime.Store.Common;
using QuaviNia.XTime.Store.Common.Admin.Dtos;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.App.Dtos;
using QuaviNia.XTime.Site.Exceptions;

namespace QuaviNia.XTime.Store.Article;

public class ArticlesStoreAppService : StoreAppService, IArticlesStoreAppService
{
    /// <summary>
    /// Per-store link rows keyed by ArticleId and StoreId; they carry IsTop, IsHot and Sort for
    /// that store, separate from the CMS article itself.
    /// </summary>
    private readonly IStoreArticlesRepository _storeArticlesRepository;
    private readonly CMS.Admin.Article.IArticlesAdminAppService _articlesAdminAppService;
    /// <summary>
    /// Maps a user id to a StoreId; every method looks up CurrentUser here first and rejects a user
    /// with no row.
    /// </summary>
    private readonly IStoreUsersRepository _storeUsersRepository;
    private readonly CMS.Article.IArticlesRepository _articlesRepository;
    private readonly IArticleCategoriesRepository _articlesCategoriesRepository;
    private readonly ICategoriesRepository _categoriesRepository;
    private readonly ICategoriesAppService _categoriesAppService;
    private readonly IChannelTagsAdminAppService _channelTagsAdminAppService;
    private readonly IArticleTagsRepository _articleTagsRepository;

    public ArticlesStoreAppService(IStoreArticlesRepository storeArticlesRepository,
        CMS.Admin.Article.IArticlesAdminAppService articlesAdminAppService, IStoreUsersRepository storeUsersRepository,
        CMS.Article.IArticlesRepository articlesRepository,
        IArticleCategoriesRepository articleCategoriesRepository, ICategoriesRepository categoriesRepository,
        ICategoriesAppService categoriesAppService, IChannelTagsAdminAppService channelTagsAdminAppService,
        IArticleTagsRepository articleTagsRepository)
    {
        _storeArticlesRepository = storeArticlesRepository;
        _articlesAdminAppService = articlesAdminAppService;
        _storeUsersRepository = storeUsersRepository;
        _articlesRepository = articlesRepository;
        _articlesCategoriesRepository = articleCategoriesRepository;
        _categoriesRepository = categoriesRepository;
        _categoriesAppService = categoriesAppService;
        _channelTagsAdminAppService = channelTagsAdminAppService;
        _articleTagsRepository = articleTagsRepository;
    }

    #region 查询商城文章

    /// <summary>
    /// 获取单个文章
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<ArticlesDto> SelectAsync(Guid id)
    {
        // The store is never taken from the request; it comes from the current user's store-user
        // row, so only articles linked to that store get past the check on 74.
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId == CurrentUser.Id);
        if (storeUser == null)
        {
            throw new DataNotExistsErrorException("storeUser");
        }

        // Looked up by ArticleId alone; ownership is enforced afterwards by comparing StoreId with
        // the user's store.
        var storeArticle = await _storeArticlesRepository.FirstOrDefaultAsync(x => x.ArticleId == id);
        if (storeArticle == null)
        {
            throw new DataNotExistsErrorException("storeUser");
        }

        if (storeUser.StoreId != storeArticle.StoreId)
        {
            throw new DataNotExistsErrorException("storeUser");
        }

        // The CMS article DTO has its IsTop, IsHot and Sort replaced with the link row's values,
        // so the caller sees this store's flags rather than those on the shared article.
        var responseArticle = await _articlesAdminAppService.GetAsync(id);
        responseArticle.IsTop = storeArticle.IsTop;
        responseArticle.IsHot = storeArticle.IsHot;
        responseArticle.Sort = storeArticle.Sort;
        return responseArticle;
    }

    /// <summary>
    /// 删除文章
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    /// <exception cref="BusinessException"></exception>
    [UnitOfWork]
    public async Task DeleteAsync(Guid id)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id);
        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }
        
        var storeArticle = await _storeArticlesRepository.FirstOrDefaultAsync(x => x.ArticleId == id);
        if (storeArticle == null)
        {
            throw new BusinessException("StoreArticle");
        }
        
        if (storeUser.StoreId != storeArticle.StoreId)
        {
            throw new BusinessException("Store");
        }

        // Category links and the old article are read before anything is deleted, because after
        // the deletes below they could no longer be loaded, and both feed the cleanup calls at the
        // end.
        var artcileCategories = await _articlesCategoriesRepository.GetListAsync(x => x.ArticleId == id);
        var oldArticle = await _articlesAdminAppService.GetAsync(id);
        // The CMS article and then the store link row are removed; with UnitOfWork these calls and
        // the cleanup below share one unit of work.
        await _articlesAdminAppService.DeleteAsync(id);
        await _storeArticlesRepository.DeleteAsync(storeArticle);
        
        // Becomes an empty list when the article had no category links; it is sent as
        // OldCategoryIds with no new ids.
        var categoryIds = artcileCategories.Select(x => x.CategoryId).ToList();
        await _categoriesAppService.DeleteAsync(new CategoryDeleteDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId = storeUser.StoreId,
            OldCategoryIds = categoryIds
        });
        // Channel and tags come from the snapshot taken before deletion, since the article no
        // longer exists at this point.
        await _channelTagsAdminAppService.DeleteAsync(new ChannelTagsDeleteDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId = storeUser.StoreId,
            ChannelId = oldArticle.ChannelId,
            Tags = oldArticle.TagList.Select(x => new ChannelTagsDeleteDtoTag() { Id = x.Id, Name = x.Name }).ToList()
        });
    }

    /// <summary>
    /// 编辑文章
    /// </summary>
    /// <param name="id"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task UpdateAsync(Guid id,ArticlesUpdateDto input)
    {
        #region 查询数据库
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId == CurrentUser.Id);
        if(storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }
        
        var storeArticle = await _storeArticlesRepository.FirstOrDefaultAsync(x => x.ArticleId == id);
        if (storeArticle == null)
        {
            throw new BusinessException("StoreArticle");
        }

        if (storeUser.StoreId != storeArticle.StoreId)
        {
            throw new BusinessException("Store");
        }
        
        // Filters on both ArticleId and the user's StoreId and stops with
        // DataNotExistsErrorException when no row matches.
        var model = await _storeArticlesRepository.FirstOrDefaultAsync(x => x.ArticleId == id && x.StoreId == storeUser.StoreId);

        if(model == null)
        {
            throw new DataNotExistsErrorException("model");
        }
        #endregion

        #region 编辑前 旧数据整理
        // Old category ids and the old article are captured before the edit on 175 replaces them;
        // they form the "old" side of both sync calls below.
        var artcileCategories = await _articlesCategoriesRepository.GetListAsync(x => x.ArticleId == id);
        var categoryIds = artcileCategories.Select(x => x.CategoryId).ToList();
        var oldArticle = await _articlesAdminAppService.GetAsync(id);
        #endregion

        #region 写入数据库
        // The response holds the article after the update and supplies the new ChannelId and
        // TagList.
        var response = await _articlesAdminAppService.UpdateAsync(id,input); 
        #endregion

        #region 新文章分类和旧文章分类对比差异并更新
        // Old ids come from the link rows read before the edit, while new ids are taken straight
        // from input.CategoryList rather than from the saved article.
        await _categoriesAppService.UpdateAsync(new CategoryUpdateDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId = storeUser.StoreId,//文章storeId,
            OldCategoryIds = categoryIds,//原数据中含有的categoryId
            NewCategoryIds = input.CategoryList
        });
        // First DTO describes the channel and tags before the edit, the second those after it, so
        // a change of channel reaches the service as two different ChannelIds.
        await _channelTagsAdminAppService.UpdateAsync(new ChannelTagsDeleteDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId = storeUser.StoreId,
            ChannelId = oldArticle.ChannelId,
            Tags = oldArticle.TagList.Select(x => new ChannelTagsDeleteDtoTag() { Id = x.Id, Name = x.Name }).ToList()
        }, new ChannelTagsCreateDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId = storeUser.StoreId,
            ChannelId = response.ChannelId,
            Tags = response.TagList.Select(x => new ChannelTagsCreateDtoTag() { Id = x.Id, Name = x.Name }).ToList()
        });
        #endregion
    }

    /// <summary>
    /// 修改文章状态
    /// </summary>
    /// <param name="id"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    /// <exception cref="BusinessException"></exception>
    /// <exception cref="DataNotExistsErrorException"></exception>
    public virtual async Task UpdateStatusAsync(Guid id, ArticleStatus status)
    {
        // No UnitOfWork attribute here; the ownership check is one combined query on ArticleId and
        // StoreId instead of separate lookups.
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId == CurrentUser.Id);

        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }
        
        var model = await _storeArticlesRepository.FirstOrDefaultAsync(x=>x.ArticleId == id && x.StoreId == storeUser.StoreId);

        if (model == null)
        {
            throw new DataNotExistsErrorException("model");
        }
        
        // Status belongs to the CMS article, so it is changed through the admin service and the
        // store link row is left as it is.
        await _articlesAdminAppService.UpdateStatusAsync(id,status);
    }

    /// <summary>
    /// 修改文章置顶状态
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isTop"></param>
    /// <returns></returns>
    /// <exception cref="BusinessException"></exception>
    /// <exception cref="DataNotExistsErrorException"></exception>
    public virtual async Task UpdateTopAsync(Guid id, bool isTop)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId == CurrentUser.Id);

        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }

        var model = await _storeArticlesRepository.FirstOrDefaultAsync(x=>x.ArticleId == id&& x.StoreId == storeUser.StoreId);

        if (model == null)
        {
            throw new DataNotExistsErrorException("model");
        }

        // The top flag lives only on the store link row, so this changes it for this store without
        // touching the CMS article.
        model.IsTop = isTop;

        await _storeArticlesRepository.UpdateAsync(model);
    }

    /// <summary>
    /// 修改文章热点状态
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isHot"></param>
    /// <returns></returns>
    /// <exception cref="BusinessException"></exception>
    /// <exception cref="DataNotExistsErrorException"></exception>
    public virtual async Task UpdateHotAsync(Guid id, bool isHot)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId == CurrentUser.Id);

        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }
        
        var model = await _storeArticlesRepository.FirstOrDefaultAsync(x=>x.ArticleId == id && x.StoreId == storeUser.StoreId);

        if (model == null)
        {
            throw new DataNotExistsErrorException("model");
        }

        // Like the top flag, the hot flag is stored only on this store's link row.
        model.IsHot = isHot;

        await _storeArticlesRepository.UpdateAsync(model);
    }
    #endregion

    #region 后台列表页 curd

    /// <summary>
    /// 创建
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="BusinessException"></exception>
    [UnitOfWork]
    public async Task<ArticlesCreateResponseDto> CreateAsync(ArticlesCreateDto input)
    {
        #region 参数准备
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x=>x.UserId == CurrentUser.Id);
        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }

        // The store-level values are saved, then cleared on the input before the CMS insert, so
        // the shared article is created with IsHot false, IsTop false and Sort 0. For example,
        // input IsTop true and Sort 5 gives a CMS article with IsTop false and Sort 0 and a link
        // row with IsTop true and Sort 5. The caller's input object keeps the cleared values.
        var isHot = input.IsHot;
        var isTop = input.IsTop;
        var sort = input.Sort;
        input.IsHot = false;
        input.IsTop = false;
        input.Sort = 0;
        #endregion

        #region 写入数据库
        var response = await _articlesAdminAppService.InsertAsync(input);
        // Must follow the CMS insert because the link row needs the new article's Id; constructor
        // order is tenant, store, article id, isTop, isHot, sort.
        await _storeArticlesRepository.InsertAsync(new Articles(CurrentTenant.Id,storeUser.StoreId,response.Id,isTop,isHot,sort));
        #endregion

        #region 将当前文章分类的信息写入分站/商城-文章分类-文章关系表
        // The category list of the new article is passed as NewCategoryIds so the store's
        // category-article records take in this article's categories.
        await _categoriesAppService.UpdateAsync(new CategoryUpdateDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId = storeUser.StoreId,//文章StoreId
            NewCategoryIds = input.CategoryList
        });
        #endregion

        #region 将当前文章标签的信息写入分站/商城-频道标签表
        // Tags and channel come from the insert response, i.e. the article as stored, not from the
        // raw input.
        await _channelTagsAdminAppService.InsertAsync(new ChannelTagsCreateDto()
        {
            TenantId = CurrentTenant.Id,
            StoreId =storeUser.StoreId,
            ChannelId = response.ChannelId,
            Tags = response.TagList.Select(x => new ChannelTagsCreateDtoTag() { Id = x.Id, Name = x.Name }).ToList()
        });
        #endregion
        return response;
    }

    #region 分页

    /// <summary>
    ///  获得全部列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    public async Task<PagedResultDto<ArticlesPageDto>> GetPageAsync(ArticlesPageRequestDto input)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id);
        if (storeUser == null)
        {
            throw new DataNotExistsErrorException("StoreUser");
        }

        // Page size becomes MaxResultCount and input.GetSkipCount() becomes SkipCount; PageBy
        // below uses only these two values.
        var baseQuery = new PagedAndSortedResultRequestDto()
        {
            MaxResultCount = input.PageSize,
            SkipCount = input.GetSkipCount()
        };
        
        // Both queryables stay unexecuted until Count and ToList below, so the join and filters
        // run in the data store.
        var articleQueryable = await _articlesRepository.GetQueryableAsync();
        var storeArticleQueryable = await _storeArticlesRepository.GetQueryableAsync();

        // The inner join keeps only link rows whose article exists, limited to the user's store
        // and the requested channel.
        var totalQuery = from storeArticle in storeArticleQueryable
            join article in articleQueryable on storeArticle.ArticleId equals article.Id
            where storeArticle.StoreId == storeUser.StoreId && article.ChannelId == input.ChannelId
            select new { storeArticle, article };

        // Each optional filter is added only when its input value is present; a null IsTop, IsHot
        // or Status applies no filter on that field.
        if (input.IsTop is not null)
        {
            totalQuery = totalQuery.WhereIf(input.IsTop.HasValue,x=>x.storeArticle.IsTop==input.IsTop);
        }
        if (input.IsHot is not null)
        {
            totalQuery = totalQuery.WhereIf(input.IsHot.HasValue, x=>x.storeArticle.IsHot==input.IsHot);

        }
        if (input.Status is not null)
        {
            totalQuery = totalQuery.WhereIf(input.Status.HasValue, x=>x.article.Status == input.Status);
        }

        // An empty or null keyword skips the title filter; otherwise it is matched as a substring
        // of Title.
        if (!string.IsNullOrEmpty(input.Keyword))
        {
            totalQuery = totalQuery.WhereIf(!input.Keyword.IsNullOrEmpty(), x=>x.article.Title.Contains(input.Keyword));
        }
        
        
        // Counted after all filters but before paging, so the total covers every matching row, not
        // just the returned page.
        var count = totalQuery.Count();

        var articles = totalQuery.PageBy(baseQuery);
        // Top, hot and sort come from the store link row and the remaining fields from the CMS
        // article, matching the overlay used in SelectAsync.
        var dtos = articles.Select(x => new ArticlesPageDto()
        {
            Id = x.article.Id,
            Title = x.article.Title,
            Thumb = x.article.Thumb,
            Code = x.article.Code,
            CreationTime = x.article.CreationTime,
            CreatorId = x.article.CreatorId,
            IsHot = x.storeArticle.IsHot,
            IsTop = x.storeArticle.IsTop,
            LastModificationTime = x.article.LastModificationTime,
            PublishDate = x.article.PublishDate,
            Sort = x.storeArticle.Sort,
            Status = x.article.Status,
            Synopsis = x.article.Synopsis,
            LastModifierId = x.article.LastModifierId
        }).ToList();

        // Pairs the unpaged total with the items of the requested page.
        var response = new PagedResultDto<ArticlesPageDto>(count, dtos);

        return response;
    }


    #endregion
    #endregion
}
