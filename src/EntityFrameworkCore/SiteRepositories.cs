using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Site.Application;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The application clients.</summary>
public class ApplicationClientsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, ApplicationClients, Guid>(dbContext, serviceProvider), IApplicationClientsRepository;
