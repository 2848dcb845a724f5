using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Store.Application;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The navigation entries.</summary>
public class NavigationsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Navigations, Guid>(dbContext, serviceProvider), INavigationsRepository;
