using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.CMS.Article;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The CMS articles.</summary>
public class ArticlesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Articles, Guid>(dbContext, serviceProvider), IArticlesRepository;
