using QuaviNia.XTime.Store.Store;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

public class StoresRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Stores, Guid>(dbContext, serviceProvider), IStoresRepository;

public class StoreInfosRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, StoreInfos, Guid>(dbContext, serviceProvider), IStoreInfosRepository;

public class StoreUsersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Users, Guid>(dbContext, serviceProvider), IStoreUsersRepository;

public class StoreCustomersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Customers, Guid>(dbContext, serviceProvider), IStoreCustomersRepository;

public class CategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, Categories>(dbContext, serviceProvider), ICategoriesRepository;

public class StoreCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, StoreCategories>(dbContext, serviceProvider), IStoreCategoriesRepository;

public class SiteCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider) : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Site.Categories, Guid>(dbContext, serviceProvider), QuaviNia.XTime.Store.Site.ICategoriesRepository;
