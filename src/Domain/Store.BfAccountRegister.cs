using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store's BaoFu account application for one application client: the provider application
/// (RegisterId, a BfMerchantRegister), its state, and the payment channel made when it opens.
/// </summary>
public class BfAccountRegister : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; internal set; }
    public virtual Guid ApplicationClientId { get; internal set; }
    /// <summary>The BfMerchantRegister of the provider application.</summary>
    public virtual Guid RegisterId { get; internal set; }
    public virtual Guid PaymentChannelId { get; internal set; }
    public virtual BfAccountRegisterStatus Status { get; internal set; }

    protected BfAccountRegister() { }

    public BfAccountRegister(Guid id, Guid storeId, Guid registerId, Guid paymentChannelId, Guid applicationClientId, Guid? tenantId) : base(id)
    {
        StoreId = storeId;
        RegisterId = registerId;
        PaymentChannelId = paymentChannelId;
        ApplicationClientId = applicationClientId;
        TenantId = tenantId;
        Status = BfAccountRegisterStatus.Audit;
    }
}

/// <summary>Repository of the stores' BaoFu account applications.</summary>
public interface IStoreBfAccountRegisterRepository : IRepository<BfAccountRegister, Guid>
{
}
