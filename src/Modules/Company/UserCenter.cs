using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Company.UserCenter;

/// <summary>
/// The users an equity-card order is credited to: the pre-sale user, the ordering user and the
/// user who gets the rebate (each may be missing).
/// </summary>
public class EquityCardDistributionUserRelationship : Entity<Guid>
{
    public virtual Guid OrderId { get; protected set; }
    public virtual Guid? BeforeSaleUserId { get; protected set; }
    public virtual Guid? OrderUserId { get; protected set; }
    public virtual Guid? RebateUserId { get; protected set; }

    protected EquityCardDistributionUserRelationship() { }

    public EquityCardDistributionUserRelationship(Guid id, Guid orderId, Guid? beforeSaleUserId, Guid? orderUserId, Guid? rebateUserId) : base(id)
    {
        OrderId = orderId;
        BeforeSaleUserId = beforeSaleUserId;
        OrderUserId = orderUserId;
        RebateUserId = rebateUserId;
    }
}

/// <summary>The equity-card order relationships.</summary>
public interface IEquityCardDistributionUserRelationshipRepository : IRepository<EquityCardDistributionUserRelationship, Guid> { }
