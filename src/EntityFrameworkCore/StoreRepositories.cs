/*
 * Binds the Store module's repository interfaces, plus a few that read Site types, to EF Core
 * repositories over XTimeDbContext; none adds a method of its own. An entity with a Guid id uses
 * the three-argument base, which can look rows up by id. Link and category rows that have no
 * single key use the two-argument base, which offers only queries and whole-entity operations.
 * Class names that occur in more than one module are written with their full namespace, so that
 * each repository gets the intended entity.
 */
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Store.Advert;
using QuaviNia.XTime.Store.Article;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>
/// Stores rows have Guid ids, so Get, Find and Delete by id come from the three-argument base.
/// </summary>
public class StoresRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Stores, Guid>(dbContext, serviceProvider), IStoresRepository;

/// <summary>
/// The stores' info rows, also keyed by Guid.
/// </summary>
public class StoreInfosRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, StoreInfos, Guid>(dbContext, serviceProvider), IStoreInfosRepository;

/// <summary>
/// Users here is the entity named through this file's usings, not IdentityUser. The identity users
/// have their own repositories in other files.
/// </summary>
public class StoreUsersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Users, Guid>(dbContext, serviceProvider), IStoreUsersRepository;

/// <summary>
/// The stores' customer rows, keyed by Guid.
/// </summary>
public class StoreCustomersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Customers, Guid>(dbContext, serviceProvider), IStoreCustomersRepository;

/// <summary>
/// Categories here is given without a key type, so rows can't be fetched by id and are reached
/// through queries.
/// </summary>
public class CategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Categories>(dbContext, serviceProvider), ICategoriesRepository;

/// <summary>
/// StoreCategories link rows have no single key, so they use the two-argument base.
/// </summary>
public class StoreCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, StoreCategories>(dbContext, serviceProvider), IStoreCategoriesRepository;

/// <summary>
/// The full name is needed because the short name Categories refers to another class, the one used
/// on the line above. The interface is the Site one, not the ICategoriesRepository above. Because
/// the names clash, the context puts this class in a table named from its namespace:
/// "QuaviNia.XTime.Site.Site" becomes "SiteSite", which gives "SiteSiteCategories".
/// </summary>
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

/// <summary>The stores' pin-to-top details.</summary>
public class StoreTopDetailsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, StoreTopDetails>(dbContext, serviceProvider), IStoreTopDetailsRepository;

/// <summary>The stores' custom attributes.</summary>
public class StoreAttributesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, StoreAttributes, Guid>(dbContext, serviceProvider), IStoreAttributesRepository;

/// <summary>The stores' bank cards.</summary>
public class StoreBankCardsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, StoreBankCards, Guid>(dbContext, serviceProvider), IStoreBankCardsRepository;

/// <summary>The attributes.</summary>
public class AttributesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Attributes, Guid>(dbContext, serviceProvider), IAttributesRepository;

/// <summary>
/// BfAccountConfig rows, keyed by Guid.
/// </summary>
public class BfAccountConfigRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, BfAccountConfig, Guid>(dbContext, serviceProvider), IBfAccountConfigRepository;

/// <summary>
/// BfMerchantRegister rows, keyed by Guid.
/// </summary>
public class BfMerchantRegisterRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, BfMerchantRegister, Guid>(dbContext, serviceProvider), IBfMerchantRegisterRepository;

/// <summary>
/// BfMerchantReport rows, keyed by Guid.
/// </summary>
public class BfMerchantReportRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, BfMerchantReport, Guid>(dbContext, serviceProvider), IBfMerchantReportRepository;

/// <summary>
/// The class and interface names carry a Store prefix, while the entity is BfAccountRegister.
/// </summary>
public class StoreBfAccountRegisterRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, BfAccountRegister, Guid>(dbContext, serviceProvider), IStoreBfAccountRegisterRepository;

/// <summary>
/// The stores' PaymentChannels rows, keyed by Guid, exposed as IStorePaymentChannelsRepository.
/// </summary>
public class StorePaymentChannelsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, PaymentChannels, Guid>(dbContext, serviceProvider), IStorePaymentChannelsRepository;
/// <summary>The channel tags.</summary>
public class ChannelTagsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Common.ChannelTags>(dbContext, serviceProvider), QuaviNia.XTime.Store.Common.IChannelTagsRepository;
/// <summary>The stores' goods links.</summary>
public class StoreGoodsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Store.Goods>(dbContext, serviceProvider), IStoreGoodsRepository;

/// <summary>The stores' orders.</summary>
public class StoreOrdersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, StoreOrders, Guid>(dbContext, serviceProvider), IStoreOrdersRepository;

/// <summary>The suppliers.</summary>
public class SupplierRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Store.Supplier.Supplier, Guid>(dbContext, serviceProvider), QuaviNia.XTime.Store.Supplier.ISupplierRepository;
