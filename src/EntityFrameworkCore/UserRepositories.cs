using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.Identity;
using QuaviNia.XTime.Store.User;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The staff rows.</summary>
public class StaffInfosRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, StaffInfos, Guid>(dbContext, serviceProvider), IStaffInfosRepository;

/// <summary>The identity users, for the store module.</summary>
public class UsersRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, IdentityUser, Guid>(dbContext, serviceProvider), IUsersRepository;
