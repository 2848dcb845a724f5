using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.User;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The mystery codes.</summary>
public class MysteryCodesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, MysteryCodes, Guid>(dbContext, serviceProvider), IMysteryCodesRepository;

/// <summary>The inviter relationships.</summary>
public class UserRelationshipsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, UserRelationships, Guid>(dbContext, serviceProvider), IUserRelationshipsRepository;

/// <summary>The application clients.</summary>
public class ApplicationClientsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, ApplicationClients, Guid>(dbContext, serviceProvider), IApplicationClientsRepository;
