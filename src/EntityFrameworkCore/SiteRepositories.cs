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

/// <summary>The sites.</summary>
public class SitesRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Site.Sites, Guid>(dbContext, serviceProvider), QuaviNia.XTime.Site.Site.ISitesRepository;

/// <summary>The channels.</summary>
public class ChannelsRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, QuaviNia.XTime.Site.Site.Channels, Guid>(dbContext, serviceProvider), QuaviNia.XTime.Site.Site.IChannelsRepository;
