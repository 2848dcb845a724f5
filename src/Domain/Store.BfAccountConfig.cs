using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A BaoFu account (organisation, merchant and terminal numbers) with its settings as JSON: the
/// key file names and password, the certificate file and the provider's endpoint URLs.
/// </summary>
public class BfAccountConfig : AggregateRoot<Guid>
{
    public virtual string OrgNo { get; internal set; }
    public virtual string MerchantNo { get; internal set; }
    public virtual string TerminalNo { get; internal set; }
    /// <summary>JSON settings (BfPaymentConfigDto / BfAccountConfigDto).</summary>
    public virtual string Config { get; internal set; }

    protected BfAccountConfig() { }

    public BfAccountConfig(Guid id, string orgNo, string merchantNo, string terminalNo, string config) : base(id)
    {
        OrgNo = orgNo;
        MerchantNo = merchantNo;
        TerminalNo = terminalNo;
        Config = config;
    }
}

/// <summary>Repository of the BaoFu account settings.</summary>
public interface IBfAccountConfigRepository : IRepository<BfAccountConfig, Guid>
{
}
