using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.CMS.Article;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The CMS articles.</summary>
public class ArticlesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Articles, Guid>(dbContext, serviceProvider), IArticlesRepository;

/// <summary>The articles' categories.</summary>
public class ArticleCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, ArticleCategories>(dbContext, serviceProvider), IArticleCategoriesRepository;

/// <summary>The articles' tags.</summary>
public class ArticleTagsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, ArticleTags>(dbContext, serviceProvider), IArticleTagsRepository;
