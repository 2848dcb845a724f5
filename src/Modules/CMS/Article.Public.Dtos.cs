using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.CMS.Enum.Article;

namespace QuaviNia.XTime.CMS.Article.Public.Dtos;

/// <summary>
/// A published article as the public side reads it.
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
}

/// <summary>
/// A tag of an article in a page of articles.
/// </summary>
public class ArticlesPageDtoTag
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}
