/*
 * Scopes category management to the store that the current user belongs to. Each method first
 * finds the caller's store-user row and throws when there is none. Read, update and delete then
 * require a link row that ties the category id to that store before handing the work to the
 * site-wide category admin service. Category data lives in the site category table, while the
 * store table holds only the store-to-category links, which insert creates and delete removes.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site.Admin.Dtos;
using QuaviNia.XTime.Store.Store.Store.Dtos;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// 店铺分类Api
/// </summary>
public class CategoriesStoreAppService(ICategoriesRepository storeCategoriesRepository,
        QuaviNia.XTime.Store.Site.ICategoriesRepository categoriesRepositor,
        IStoresRepository storesRepository, IStoreUsersRepository storeUsersRepository,
        QuaviNia.XTime.Site.Site.CategoriesAdminAppService categoriesAdminAppService,
        QuaviNia.XTime.Store.Store.Manager.CategoriesManager categoriesManager) : ApplicationService, ICategoriesStoreAppService
{
    #region 属性

    /// <summary>
    /// Store-to-category link rows, holding StoreId and CategoryId; every ownership check below
    /// queries this repository.
    /// </summary>
    private readonly ICategoriesRepository _storeCategoriesRepository = storeCategoriesRepository;
    /// <summary>
    /// Site-wide category rows (Title, ChannelId, Sort) that the page query joins against.
    /// </summary>
    private readonly QuaviNia.XTime.Store.Site.ICategoriesRepository _categoriesRepository = categoriesRepositor;
    private readonly IStoresRepository _storesRepository = storesRepository;
    private readonly IStoreUsersRepository _storeUsersRepository = storeUsersRepository;
    private readonly QuaviNia.XTime.Site.Site.CategoriesAdminAppService _categoriesAdminAppService = categoriesAdminAppService;
    private readonly QuaviNia.XTime.Store.Store.Manager.CategoriesManager _categoriesManager = categoriesManager;

    #endregion 属性

    #region 方法

    /// <summary>
    /// 分页列表
    /// 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public virtual async Task<PagedResultDto<CategoriesPageDto>> GetPageAsync(CategoriesPageRequestDto input)
    {
        var result = new PagedResultDto<CategoriesPageDto>();
        var pageRequest = new PagedAndSortedResultRequestDto();
        // The caller's store is taken from the first store-user row matching CurrentUser.Id, so a
        // user with several rows is scoped to whichever row the repository returns first.
        var userStore = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id)!;
        if (userStore == null)
        {
            throw new DataNotExistsErrorException("UserStore");
        }
        // Page size comes straight from the request, and the skip count is derived by the request
        // DTO itself.
        pageRequest.MaxResultCount = input.PageSize;
        pageRequest.SkipCount = input.GetSkipCount();

        var storeCategories = await _storeCategoriesRepository.GetQueryableAsync();
        var categories = await _categoriesRepository.GetQueryableAsync();
        // Filtering the links to this store before the join keeps other stores' categories out of
        // the result.
        storeCategories = storeCategories.Where(x => x.StoreId == userStore.StoreId);

        // Inner join on CategoryId = Id, so a link whose category row no longer exists drops out
        // of the list.
        var query = storeCategories.Join(categories, storeCategory => storeCategory.CategoryId, category => category.Id, (storeCategory, category) => new { storeCategory, category });


        // Highest Sort value comes first, and only the category entity is kept for mapping.
        var response = query.Where(x => x.category.ChannelId == input.ChannelId).OrderByDescending(h => h.category.Sort).Select(h => h.category);
        // The keyword is applied only when it is non-empty; a whitespace-only keyword such as "  "
        // passes the check and trims to "", which matches every title.
        response = response.WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Title.Contains(input.Keyword.Trim()));
        // The count runs before paging, so TotalCount covers all matches and not only the current
        // page.
        var totalCount = response.Count();
        var list = response.PageBy(pageRequest).ToList();
            
        var content = ObjectMapper.Map<List<QuaviNia.XTime.Site.Site.Categories>, List<CategoriesPageDto>>(list);
        result = new PagedResultDto<CategoriesPageDto>(totalCount, content);
        return result;
    }


    /// <summary>
    /// 获取
    /// 
    /// </summary>
    public virtual async Task<CategoriesDto> GetAsync(Guid id)
    {
        var response = new CategoriesDto();
        var userStore = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id)!;
        if (userStore == null)
        {
            throw new DataNotExistsErrorException("UserStore");
        }
        // The category must be linked to the caller's store; a category linked only to another
        // store fails here with "StoreCategory".
        var storeCategory = await _storeCategoriesRepository.FirstOrDefaultAsync(x => x.CategoryId == id && x.StoreId == userStore.StoreId)!;
        if (storeCategory == null)
        {
            throw new DataNotExistsErrorException("StoreCategory");
        }
        // Once ownership is confirmed, the details come from the site-wide admin service.
        response = await _categoriesAdminAppService.GetAsync(id);
        return response;
    }


    /// <summary>
    /// 添加
    /// 
    /// </summary>
    /// <param name="input">参数</param>
    public virtual async Task<CategoriesCreateResponseDto> InsertAsync(CategoriesCreateDto input)
    {
        var userStore = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id)!;
        if (userStore == null)
        {
            throw new DataNotExistsErrorException("UserStore");
        }
        // The site category is created first, because its new Id is needed to build the store
        // link.
        var response = await _categoriesAdminAppService.InsertAsync(input);
        // The manager builds the link entity from the current tenant, the caller's store and the
        // new category id.
        var category = await _categoriesManager.CreateAsync(CurrentTenant.Id, userStore.StoreId, response.Id!, 0);
        category = await _storeCategoriesRepository.InsertAsync(category);
        return response;
    }


    /// <summary>
    /// 更新
    /// 
    /// </summary>
    /// <param name="id"></param>
    /// <param name="input">参数</param>
    public virtual async Task<CategoriesUpdateResponseDto> UpdateAsync(Guid id, CategoriesUpdateDto input)
    {
        var userStore = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id)!;
        if (userStore == null)
        {
            throw new DataNotExistsErrorException("UserStore");
        }

        var storeCategory = await _storeCategoriesRepository.FirstOrDefaultAsync(x => x.CategoryId == id && x.StoreId == userStore.StoreId)!;
        if (storeCategory == null)
        {
            throw new DataNotExistsErrorException("StoreCategory");
        }
        // After the ownership check, the update is delegated as a whole, and the admin service's
        // response is returned unchanged.
        var response = await _categoriesAdminAppService.UpdateAsync(id, input);
        return response;
    }


    /// <summary>
    /// 删除
    /// 
    /// </summary>
    public virtual async Task DeleteAsync(Guid id)
    {
        var userStore = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id)!;
        if (userStore == null)
        {
            throw new DataNotExistsErrorException("UserStore");
        }

        var storeCategory = await _storeCategoriesRepository.FirstOrDefaultAsync(x => x.CategoryId == id && x.StoreId == userStore.StoreId)!;
        if (storeCategory == null)
        {
            throw new DataNotExistsErrorException("StoreCategory");
        }

        // The category is removed before its link, so if the admin delete throws, the link row
        // remains.
        await _categoriesAdminAppService.DeleteAsync(id);

        await _storeCategoriesRepository.DeleteAsync(storeCategory);
    }
    #endregion
}
