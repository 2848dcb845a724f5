using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using QuaviNia.XTime.Company.UserCenter;

namespace QuaviNia.XTime.Store.EntityFrameworkCore;

/// <summary>The equity-card order relationships.</summary>
public class EquityCardDistributionUserRelationshipRepository(XTimeDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<XTimeDbContext, EquityCardDistributionUserRelationship, Guid>(dbContext, serviceProvider), IEquityCardDistributionUserRelationshipRepository;
