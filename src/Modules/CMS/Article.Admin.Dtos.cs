using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.CMS.Enum.Article;

namespace QuaviNia.XTime.CMS.Article.Admin.Dtos;

/// <summary>
/// An article to create, with its category ids and tag names.
/// </summary>
public class ArticlesCreateDto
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
    public List<Guid> CategoryList { get; set; } = new();
    /// <summary>Tag names; a new name becomes a new tag.</summary>
    public List<string> Tags { get; set; } = new();
}

/// <summary>
/// A created article: its id, channel and tags.
/// </summary>
public class ArticlesCreateResponseDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public List<ArticlesTagDto> TagList { get; set; } = new();
}

/// <summary>
/// New values of an article, with its category ids and tag names.
/// </summary>
public class ArticlesUpdateDto
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Code { get; set; }
    public string Synopsis { get; set; }
    public DateTime? PublishDate { get; set; }
    public List<Guid> CategoryList { get; set; } = new();
    /// <summary>Tag names; a new name becomes a new tag.</summary>
    public List<string> Tags { get; set; } = new();
}

/// <summary>
/// An updated article: its id, channel and tags.
/// </summary>
public class ArticlesUpdateResponseDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public List<ArticlesTagDto> TagList { get; set; } = new();
}

/// <summary>
/// A tag of an article.
/// </summary>
public class ArticlesTagDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// An article with its category ids and tags (admin).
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
    public List<Guid> CategoryList { get; set; } = new();
    public List<ArticlesTagDto> TagList { get; set; } = new();
}

/// <summary>
/// Filters of an article list of a channel, and the page.
/// </summary>
public class ArticlesPageRequestDto
{
    public Guid ChannelId { get; set; }
    public bool? IsTop { get; set; }
    public bool? IsHot { get; set; }
    public ArticleStatus? Status { get; set; }
    /// <summary>Part of the title.</summary>
    public string Keyword { get; set; }
    /// <summary>Page number, from 1.</summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    /// <summary>Rows before the page: (PageIndex - 1) * PageSize.</summary>
    public int GetSkipCount() => (Math.Max(PageIndex, 1) - 1) * PageSize;
}

/// <summary>
/// One article in a page of articles.
/// </summary>
public class ArticlesPageDto : AuditedEntityDto<Guid>
{
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Code { get; set; }
    public string Synopsis { get; set; }
    public DateTime? PublishDate { get; set; }
    public int Sort { get; set; }
    public bool IsTop { get; set; }
    public bool IsHot { get; set; }
    public ArticleStatus Status { get; set; }
}
