using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store's payment channel with the provider. Config is JSON of StorePaymentChannelsConfigDto
/// (the provider certificate file and account settings).
/// </summary>
public class PaymentChannels : AggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    public virtual string Config { get; set; }

    protected PaymentChannels() { }

    public PaymentChannels(Guid id, Guid? tenantId, Guid storeId, string config) : base(id)
    {
        TenantId = tenantId;
        StoreId = storeId;
        Config = config;
    }
}

/// <summary>The stores' payment channels.</summary>
public interface IStorePaymentChannelsRepository : IRepository<PaymentChannels, Guid> { }
