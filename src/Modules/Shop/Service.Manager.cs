using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Shop.Service.Manager;

/// <summary>Makes the stores' payment channels.</summary>
public class PaymentChannelsManager(IStorePaymentChannelsRepository repository) : DomainService
{
    /// <summary>A new Effective channel of the store for the client, in the current tenant, saved at once.</summary>
    public async Task<PaymentChannels> CreateAsync(Guid storeId, Guid applicationClientId, Guid paymentId, string name, string code, string icon,
        string remark, string config)
        => await repository.InsertAsync(new PaymentChannels(GuidGenerator.Create(), storeId, applicationClientId, paymentId, name, code, icon, remark,
            config, PaymentChannelStatus.Effective, CurrentTenant?.Id), autoSave: true).ConfigureAwait(false);
}
