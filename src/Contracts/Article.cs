using QuaviNia.XTime.CMS.Article.Admin.Dtos;
using QuaviNia.XTime.CMS.Enum.Article;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store.Article;

/// <summary>
/// A store's articles, created by the admin side.
/// </summary>
public interface IArticlesAdminAppService : IApplicationService
{
    Task<ArticlesCreateResponseDto> CreateAsync(Guid storeId, ArticlesCreateDto input);
}

/// <summary>
/// The store articles.
/// </summary>
public interface IArticlesAppService : IApplicationService
{
}

/// <summary>
/// The stores' articles (public side).
/// </summary>
public interface IArticlesPublicAppService : IApplicationService
{
    Task<Public.Dtos.ArticlesDto> SelectAsync(Guid id);

    Task<PagedResultDto<Public.Dtos.ArticlesPageDto>> GetPageAsync(Public.Dtos.ArticlesPageRequestDto input);
}

/// <summary>
/// The caller's store's articles (store side).
/// </summary>
public interface IArticlesStoreAppService : IApplicationService
{
    Task<ArticlesDto> SelectAsync(Guid id);

    Task DeleteAsync(Guid id);

    Task UpdateAsync(Guid id, ArticlesUpdateDto input);

    Task UpdateStatusAsync(Guid id, ArticleStatus status);

    Task UpdateTopAsync(Guid id, bool isTop);

    Task UpdateHotAsync(Guid id, bool isHot);

    Task<ArticlesCreateResponseDto> CreateAsync(ArticlesCreateDto input);

    Task<PagedResultDto<ArticlesPageDto>> GetPageAsync(ArticlesPageRequestDto input);
}
