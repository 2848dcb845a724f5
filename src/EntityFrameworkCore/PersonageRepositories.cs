using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Personage.Person;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The personages.</summary>
public class PersonagesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Personages, Guid>(dbContext, serviceProvider), IPersonagesRepository;

/// <summary>The personages' category links.</summary>
public class PersonageCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, PersonageCategories, Guid>(dbContext, serviceProvider), IPersonageCategoriesRepository;

/// <summary>The personages' speciality links.</summary>
public class PersonageSpecialitiesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, PersonageSpecialities, Guid>(dbContext, serviceProvider), IPersonageSpecialitiesRepository;

/// <summary>The specialities.</summary>
public class SpecialitiesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, Specialities, Guid>(dbContext, serviceProvider), ISpecialitiesRepository;

/// <summary>The personages' highlight details.</summary>
public class PersonageTopDetailsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, PersonageTopDetails, Guid>(dbContext, serviceProvider), IPersonageTopDetailsRepository;
