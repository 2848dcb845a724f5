using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Store.Advert;
using QuaviNia.XTime.Store.Article;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

public class StoresRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Stores, Guid>(dbContext, serviceProvider), IStoresRepository;

public class StoreInfosRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, StoreInfos, Guid>(dbContext, serviceProvider), IStoreInfosRepository;

public class StoreUsersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Users, Guid>(dbContext, serviceProvider), IStoreUsersRepository;

public class StoreCustomersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Customers, Guid>(dbContext, serviceProvider), IStoreCustomersRepository;

public class CategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Categories>(dbContext, serviceProvider), ICategoriesRepository;

public class StoreCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, StoreCategories>(dbContext, serviceProvider), IStoreCategoriesRepository;

public class SiteCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Site.Categories, Guid>(dbContext, serviceProvider), QuaviNia.XTime.Store.Site.ICategoriesRepository;

/// <summary>Store-advert link rows.</summary>
public class StoreAdvertsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Advert.Adverts>(dbContext, serviceProvider), IStoreAdvertsRepository;

/// <summary>The site adverts, as the Store module reads them.</summary>
public class AdvertsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Advert.Adverts, Guid>(dbContext, serviceProvider), IAdvertsRepository;

/// <summary>The site advert spaces, as the Store module reads them.</summary>
public class AdvertSpacesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Advert.AdvertSpaces, Guid>(dbContext, serviceProvider), IAdvertSpacesRepository;

/// <summary>Store-article link rows.</summary>
public class StoreArticlesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Article.Articles>(dbContext, serviceProvider), IStoreArticlesRepository;

/// <summary>The stores' goods links.</summary>
public class StoreGoodsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Store.Goods>(dbContext, serviceProvider), IStoreGoodsRepository;

/// <summary>The stores' orders.</summary>
public class StoreOrdersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, StoreOrders, Guid>(dbContext, serviceProvider), IStoreOrdersRepository;

/// <summary>The stores' payment channels.</summary>
public class StorePaymentChannelsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, PaymentChannels, Guid>(dbContext, serviceProvider), IStorePaymentChannelsRepository;

/// <summary>The suppliers.</summary>
public class SupplierRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Supplier.Supplier, Guid>(dbContext, serviceProvider), QuaviNia.XTime.Store.Supplier.ISupplierRepository;
