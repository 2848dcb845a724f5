using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Article;

/// <summary>
/// Links a CMS article to the store that publishes it, with the store's own top, hot and sort
/// values.
/// </summary>
public class Articles : Entity, IMultiTenant
{
    /// <summary>Tenant of the row.</summary>
    public Guid? TenantId { get; protected set; }

    /// <summary>Publishing store.</summary>
    public Guid StoreId { get; protected set; }

    /// <summary>The CMS article (<see cref="QuaviNia.XTime.CMS.Article.Articles"/>).</summary>
    public Guid ArticleId { get; protected set; }

    /// <summary>Pinned to the top in this store.</summary>
    public bool IsTop { get; set; }

    /// <summary>Marked as hot in this store.</summary>
    public bool IsHot { get; set; }

    /// <summary>Sort value in this store.</summary>
    public int Sort { get; set; }

    /// <summary>For EF Core.</summary>
    protected Articles()
    {
    }

    /// <summary>Links an article to a store.</summary>
    public Articles(Guid? tenantId, Guid storeId, Guid articleId, bool isTop, bool isHot, int sort)
    {
        TenantId = tenantId;
        StoreId = storeId;
        ArticleId = articleId;
        IsTop = isTop;
        IsHot = isHot;
        Sort = sort;
    }

    /// <inheritdoc />
    public override object[] GetKeys() => [StoreId, ArticleId];
}

/// <summary>
/// Key and table of the store-article link rows.
/// </summary>
public class ArticlesConfiguration : IEntityTypeConfiguration<Articles>
{
    /// <inheritdoc />
    public void Configure(EntityTypeBuilder<Articles> builder)
    {
        builder.ToTable("StoreArticles");
        builder.HasKey(x => new { x.StoreId, x.ArticleId });
    }
}

/// <summary>Store-article link rows.</summary>
public interface IStoreArticlesRepository : IRepository<Articles>
{
}
