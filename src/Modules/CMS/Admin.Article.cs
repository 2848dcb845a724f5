/*
 * Admin operations on CMS articles and their category and tag links. Create and update first save
 * the article row. They then replace all of its category links and tag links through the two
 * private helpers, so the links match the lists in the latest request. Tags are looked up by name
 * and created on first use, so one name maps to one Tags row shared across articles. Each link row
 * also stores the tag name, which GetAsync reads back without touching the Tags table.
 */
using QuaviNia.XTime.CMS.Article;
using QuaviNia.XTime.CMS.Article.Admin.Dtos;
using QuaviNia.XTime.CMS.Enum.Article;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.CMS.Admin.Article;

/// <summary>
/// Admin side of the CMS articles: create, read, change, delete, publish.
/// </summary>
public interface IArticlesAdminAppService : IApplicationService
{
    Task<ArticlesCreateResponseDto> InsertAsync(ArticlesCreateDto input);

    Task<ArticlesDto> GetAsync(Guid id);

    /// <summary>
    /// Replaces the article's categories and tags with the ones in the input.
    /// </summary>
    Task<ArticlesUpdateResponseDto> UpdateAsync(Guid id, ArticlesUpdateDto input);

    Task DeleteAsync(Guid id);

    Task UpdateStatusAsync(Guid id, ArticleStatus status);
}

/// <summary>
/// The CMS articles with their categories and tags; a tag name gets one id, shared by every article
/// carrying it.
/// </summary>
public class ArticlesAdminAppService(
    IArticlesRepository articlesRepository,
    IArticleCategoriesRepository articleCategoriesRepository,
    IArticleTagsRepository articleTagsRepository,
    IRepository<Tags, Guid> tagsRepository) : ApplicationService, IArticlesAdminAppService
{
    public virtual async Task<ArticlesCreateResponseDto> InsertAsync(ArticlesCreateDto input)
    {
        // Only channel and title go through the constructor and the rest are set as properties;
        // the id comes from ABP's GUID generator.
        var article = new Articles(GuidGenerator.Create(), input.ChannelId, input.Title)
        {
            Thumb = input.Thumb,
            Code = input.Code,
            Synopsis = input.Synopsis,
            PublishDate = input.PublishDate,
            Sort = input.Sort,
            IsTop = input.IsTop,
            IsHot = input.IsHot,
            Status = input.Status,
        };
        // Saved at once (autoSave) so the article row exists before its link rows are written
        // below.
        await articlesRepository.InsertAsync(article, autoSave: true).ConfigureAwait(false);
        await SetCategoriesAsync(article.Id, input.CategoryList).ConfigureAwait(false);
        // The returned tags carry ids, including those of tags created by this call.
        var tags = await SetTagsAsync(article.Id, input.Tags).ConfigureAwait(false);
        return new ArticlesCreateResponseDto { Id = article.Id, ChannelId = article.ChannelId, TagList = tags };
    }

    public virtual async Task<ArticlesDto> GetAsync(Guid id)
    {
        // ABP's repository GetAsync throws an entity-not-found exception for an unknown id, so no
        // null check follows.
        var article = await articlesRepository.GetAsync(id).ConfigureAwait(false);
        var categories = await articleCategoriesRepository.GetListAsync(x => x.ArticleId == id).ConfigureAwait(false);
        // Tag names come from the TagName copied onto each link row, not from the Tags table.
        var tags = await articleTagsRepository.GetListAsync(x => x.ArticleId == id).ConfigureAwait(false);
        return new ArticlesDto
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
            CategoryList = categories.Select(x => x.CategoryId).ToList(),
            TagList = tags.Select(x => new ArticlesTagDto { Id = x.TagId, Name = x.TagName }).ToList(),
        };
    }

    public virtual async Task<ArticlesUpdateResponseDto> UpdateAsync(Guid id, ArticlesUpdateDto input)
    {
        var article = await articlesRepository.GetAsync(id).ConfigureAwait(false);
        // Only these six fields change here. Sort, IsTop, IsHot and Status keep their stored
        // values, and Status is changed through UpdateStatusAsync.
        article.ChannelId = input.ChannelId;
        article.Title = input.Title;
        article.Thumb = input.Thumb;
        article.Code = input.Code;
        article.Synopsis = input.Synopsis;
        article.PublishDate = input.PublishDate;
        await articlesRepository.UpdateAsync(article, autoSave: true).ConfigureAwait(false);
        // A null or empty CategoryList leaves the article with no categories, since the helper
        // deletes the old links first.
        await SetCategoriesAsync(id, input.CategoryList).ConfigureAwait(false);
        var tags = await SetTagsAsync(id, input.Tags).ConfigureAwait(false);
        return new ArticlesUpdateResponseDto { Id = id, ChannelId = article.ChannelId, TagList = tags };
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        var article = await articlesRepository.GetAsync(id).ConfigureAwait(false);
        // Articles is a full-audited aggregate, so ABP marks the row as deleted instead of
        // removing it.
        await articlesRepository.DeleteAsync(article, autoSave: true).ConfigureAwait(false);
    }

    public virtual async Task UpdateStatusAsync(Guid id, ArticleStatus status)
    {
        var article = await articlesRepository.GetAsync(id).ConfigureAwait(false);
        article.Status = status;
        await articlesRepository.UpdateAsync(article, autoSave: true).ConfigureAwait(false);
    }

    /// <summary>Files the article under exactly these categories.</summary>
    private async Task SetCategoriesAsync(Guid articleId, List<Guid> categoryIds)
    {
        // Clearing every link of the article first makes the stored set equal the given list,
        // whatever was there before.
        await articleCategoriesRepository.DeleteAsync(x => x.ArticleId == articleId, autoSave: true).ConfigureAwait(false);
        // Null is read as an empty list. Distinct keeps the composite key (ArticleId, CategoryId)
        // unique, so for [A, B, A] two rows, A and B, are inserted.
        var rows = (categoryIds ?? new List<Guid>()).Distinct().Select(x => new ArticleCategories(articleId, x)).ToList();
        await articleCategoriesRepository.InsertManyAsync(rows, autoSave: true).ConfigureAwait(false);
    }

    /// <summary>Gives the article exactly these tags, creating the names not known yet.</summary>
    private async Task<List<ArticlesTagDto>> SetTagsAsync(Guid articleId, List<string> names)
    {
        await articleTagsRepository.DeleteAsync(x => x.ArticleId == articleId, autoSave: true).ConfigureAwait(false);
        var result = new List<ArticlesTagDto>();
        // Blank names are dropped and the rest trimmed, then duplicates are removed after
        // trimming. For [" news", "news", "", "Tech"] the loop sees "news" and "Tech", in that
        // order.
        foreach (var name in (names ?? new List<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()).Distinct())
        {
            // An exact name match reuses the existing tag. Otherwise a new tag is inserted and
            // saved at once, so a later lookup of the same name finds it.
            var tag = await tagsRepository.FirstOrDefaultAsync(x => x.Name == name).ConfigureAwait(false)
                      ?? await tagsRepository.InsertAsync(new Tags(GuidGenerator.Create(), name), autoSave: true).ConfigureAwait(false);
            // The name is copied onto the link so reads need no join with Tags.
            await articleTagsRepository.InsertAsync(new ArticleTags(articleId, tag.Id, tag.Name), autoSave: true).ConfigureAwait(false);
            // The result follows the order in which each name first appears in the input.
            result.Add(new ArticlesTagDto { Id = tag.Id, Name = tag.Name });
        }
        return result;
    }
}
