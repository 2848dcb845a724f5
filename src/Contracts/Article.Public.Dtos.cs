using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.CMS.Enum.Article;

namespace QuaviNia.XTime.Store.Article.Public.Dtos;

/// <summary>
/// A store article as the public side reads it, with its store.
/// </summary>
public class ArticlesDto : AuditedEntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Code { get; set; }
    public string Synopsis { get; set; }
    public DateTime? PublishDate { get; set; }
    public int Sort { get; set; }
    public bool IsTop { get; set; }
    public bool IsHot { get; set; }
    public ArticleStatus Status { get; set; }

    /// <summary>The publishing store.</summary>
    public ArticlesDtoStore Store { get; set; }
}

/// <summary>
/// The store of an article.
/// </summary>
public class ArticlesDtoStore
{
    public Guid Id { get; set; }
    public string Logo { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// One article in the public page of a store's articles.
/// </summary>
public class ArticlesPageDto : AuditedEntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Code { get; set; }
    public string Synopsis { get; set; }
    public DateTime? PublishDate { get; set; }
    public int Sort { get; set; }
    public bool IsTop { get; set; }
    public bool IsHot { get; set; }
    public ArticleStatus Status { get; set; }

    /// <summary>Tags of the article.</summary>
    public List<QuaviNia.XTime.CMS.Article.Public.Dtos.ArticlesPageDtoTag> Tags { get; set; }
}

/// <summary>
/// Filters of the public page of a store's articles in a channel, and the page.
/// </summary>
public class ArticlesPageRequestDto
{
    public Guid StoreId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid? CategoryId { get; set; }
    public bool? IsTop { get; set; }
    public bool? IsHot { get; set; }
    /// <summary>Part of the title.</summary>
    public string Keyword { get; set; }
    /// <summary>Page number, from 1.</summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}
