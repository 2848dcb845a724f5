/*
 * Public read of a single CMS article. The entity is looked up by id and copied field by field
 * into the public DTO, or null is returned when no row matches. Categories and tags are not
 * included.
 */
using QuaviNia.XTime.CMS.Article;
using QuaviNia.XTime.CMS.Article.Public.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Article;

/// <summary>
/// Public side of the CMS articles.
/// </summary>
public interface IArticlesPublicAppService : IApplicationService
{
    /// <summary>The article, or null when there is none.</summary>
    Task<ArticlesDto> GetAsync(Guid id);
}

/// <summary>
/// Reads one CMS article for the public side.
/// </summary>
public class ArticlesPublicAppService(IArticlesRepository articlesRepository) : ApplicationService, IArticlesPublicAppService
{
    public virtual async Task<ArticlesDto> GetAsync(Guid id)
    {
        // FindAsync returns null for an unknown id, unlike the GetAsync used on the admin side, so
        // this method can return null instead of throwing.
        var article = await articlesRepository.FindAsync(id).ConfigureAwait(false);
        // No filter is applied on Status; the stored value is passed on in the DTO.
        return article == null ? null : new ArticlesDto
        {
            Id = article.Id,
            ChannelId = article.ChannelId,
            Title = article.Title,
            Thumb = article.Thumb,
            Code = article.Code,
            Synopsis = article.Synopsis,
            PublishDate = article.PublishDate,
            Sort = article.Sort,
            IsTop = article.IsTop,
            IsHot = article.IsHot,
            Status = article.Status,
            CreationTime = article.CreationTime,
            CreatorId = article.CreatorId,
            LastModificationTime = article.LastModificationTime,
            LastModifierId = article.LastModifierId,
        };
    }
}
