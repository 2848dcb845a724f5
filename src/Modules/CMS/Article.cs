using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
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

/// <summary>
/// A category an article is filed under.
/// </summary>
public class ArticleCategories : Entity
{
    public virtual Guid ArticleId { get; protected set; }
    public virtual Guid CategoryId { get; protected set; }

    protected ArticleCategories() { }

    public ArticleCategories(Guid articleId, Guid categoryId)
    {
        ArticleId = articleId;
        CategoryId = categoryId;
    }

    public override object[] GetKeys() => new object[] { ArticleId, CategoryId };
}

/// <summary>
/// A tag an article carries, with the tag's name.
/// </summary>
public class ArticleTags : Entity
{
    public virtual Guid ArticleId { get; protected set; }
    public virtual Guid TagId { get; protected set; }
    public virtual string TagName { get; protected set; }

    protected ArticleTags() { }

    public ArticleTags(Guid articleId, Guid tagId, string tagName)
    {
        ArticleId = articleId;
        TagId = tagId;
        TagName = tagName;
    }

    public override object[] GetKeys() => new object[] { ArticleId, TagId };
}

/// <summary>
/// A tag: one id per name, shared by the articles that carry it.
/// </summary>
public class Tags : AggregateRoot<Guid>
{
    public virtual string Name { get; protected set; }

    protected Tags() { }

    public Tags(Guid id, string name) : base(id)
    {
        Name = name;
    }
}

/// <summary>Key of <see cref="ArticleCategories"/>: one row per article and category.</summary>
public class ArticleCategoriesConfiguration : IEntityTypeConfiguration<ArticleCategories>
{
    public void Configure(EntityTypeBuilder<ArticleCategories> builder) => builder.HasKey(x => new { x.ArticleId, x.CategoryId });
}

/// <summary>Key of <see cref="ArticleTags"/>: one row per article and tag.</summary>
public class ArticleTagsConfiguration : IEntityTypeConfiguration<ArticleTags>
{
    public void Configure(EntityTypeBuilder<ArticleTags> builder) => builder.HasKey(x => new { x.ArticleId, x.TagId });
}

/// <summary>The articles' categories.</summary>
public interface IArticleCategoriesRepository : IRepository<ArticleCategories>
{
}

/// <summary>The articles' tags.</summary>
public interface IArticleTagsRepository : IRepository<ArticleTags>
{
}
