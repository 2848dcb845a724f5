using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.CMS.Enum.Article;

namespace QuaviNia.XTime.CMS.Article;

/// <summary>
/// A CMS article of a channel.
/// </summary>
public class Articles : FullAuditedAggregateRoot<Guid>
{
    /// <summary>Channel the article is published in.</summary>
    public Guid ChannelId { get; set; }

    /// <summary>Title.</summary>
    public string Title { get; set; }

    /// <summary>Thumbnail address.</summary>
    public string Thumb { get; set; }

    /// <summary>Article code.</summary>
    public string Code { get; set; }

    /// <summary>Short summary.</summary>
    public string Synopsis { get; set; }

    /// <summary>Publication date.</summary>
    public DateTime? PublishDate { get; set; }

    /// <summary>Sort value; higher first.</summary>
    public int Sort { get; set; }

    /// <summary>Pinned to the top.</summary>
    public bool IsTop { get; set; }

    /// <summary>Marked as hot.</summary>
    public bool IsHot { get; set; }

    /// <summary>Publication status.</summary>
    public ArticleStatus Status { get; set; }

    /// <summary>For EF Core.</summary>
    protected Articles()
    {
    }

    /// <summary>Creates an article in a channel.</summary>
    public Articles(Guid id, Guid channelId, string title) : base(id)
    {
        ChannelId = channelId;
        Title = title;
    }
}

/// <summary>The CMS articles.</summary>
public interface IArticlesRepository : IRepository<Articles, Guid>
{
}
