/*
 * Records which payment provider a store offers to one application client, with the repository
 * that loads and saves these records; outside the assembly only the constructor can set the
 * values, since the setters are internal and TenantId's is protected.
 */
using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store's payment channel for one application client; Config holds the provider settings as
/// JSON (StorePaymentChannelsConfigDto).
/// </summary>
public class PaymentChannels : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// Set only through the constructor; ABP's multi-tenancy filter limits queries to the current
    /// tenant's rows, and null marks a host row.
    /// </summary>
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; internal set; }
    public virtual Guid ApplicationClientId { get; internal set; }
    public virtual Guid PaymentId { get; internal set; }
    public virtual string Name { get; internal set; }
    public virtual string Code { get; internal set; }
    public virtual string Icon { get; internal set; }
    public virtual string Remark { get; internal set; }
    public virtual string Config { get; internal set; }
    public virtual PaymentChannelStatus Status { get; internal set; }

    /// <summary>
    /// Lets the ORM build entities from rows without arguments.
    /// </summary>
    protected PaymentChannels() { }

    /// <summary>
    /// Creation time and creator are not parameters; the creation-audited base fills them when the
    /// entity is saved.
    /// </summary>
    public PaymentChannels(Guid id, Guid storeId, Guid applicationClientId, Guid paymentId, string name, string code, string icon, string remark,
        string config, PaymentChannelStatus status, Guid? tenantId) : base(id)
    {
        StoreId = storeId;
        ApplicationClientId = applicationClientId;
        PaymentId = paymentId;
        Name = name;
        Code = code;
        Icon = icon;
        Remark = remark;
        Config = config;
        Status = status;
        TenantId = tenantId;
    }
}

/// <summary>Repository of the stores' payment channels.</summary>
public interface IStorePaymentChannelsRepository : IRepository<PaymentChannels, Guid>
{
}
