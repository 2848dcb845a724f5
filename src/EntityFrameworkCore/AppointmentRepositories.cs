using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Store.Appointment;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The SKUs.</summary>
public class AppointmentSKUsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentSKUs, Guid>(dbContext, serviceProvider), IAppointmentSKUsRepository;

/// <summary>The attribute categories.</summary>
public class AppointmentCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentCategories, Guid>(dbContext, serviceProvider), IAppointmentCategoriesRepository;

/// <summary>The attributes.</summary>
public class AppointmentAttributesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentAttributes, Guid>(dbContext, serviceProvider), IAppointmentAttributesRepository;

/// <summary>The SKU-attribute links.</summary>
public class AppointmentSKUAttributesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentSKUAttributes>(dbContext, serviceProvider), IAppointmentSKUAttributesRepository;

/// <summary>The SKU details.</summary>
public class AppointmentSKUInfosRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentSKUInfos, Guid>(dbContext, serviceProvider), IAppointmentSKUInfosRepository;

/// <summary>The SKU-category links.</summary>
public class AppointmentSKUCategoriesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentSKUCategories>(dbContext, serviceProvider), IAppointmentSKUCategoriesRepository;

/// <summary>The appointment orders.</summary>
public class AppointmentOrdersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, AppointmentOrders, Guid>(dbContext, serviceProvider), IAppointmentOrdersRepository;
