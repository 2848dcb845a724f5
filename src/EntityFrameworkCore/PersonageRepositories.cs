using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Personage.Person;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The personages.</summary>
public class PersonagesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Personages, Guid>(dbContext, serviceProvider), IPersonagesRepository;
