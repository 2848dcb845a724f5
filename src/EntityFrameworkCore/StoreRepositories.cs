using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Store.Advert;
using QuaviNia.XTime.Store.Article;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>Store-advert link rows.</summary>
public class StoreAdvertsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Advert.Adverts>(dbContext, serviceProvider), IStoreAdvertsRepository;

/// <summary>The site adverts, as the Store module reads them.</summary>
public class AdvertsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Advert.Adverts, Guid>(dbContext, serviceProvider), IAdvertsRepository;

/// <summary>The site advert spaces, as the Store module reads them.</summary>
public class AdvertSpacesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Advert.AdvertSpaces, Guid>(dbContext, serviceProvider), IAdvertSpacesRepository;

/// <summary>Store-article link rows.</summary>
public class StoreArticlesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Article.Articles>(dbContext, serviceProvider), IStoreArticlesRepository;
