using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A merchant's filing (WeChat) at BaoFu: the provider's SimId and UniqueId, and the bound
/// authorisation (AuthType null until a binding succeeds).
/// </summary>
public class BfMerchantReport : CreationAuditedAggregateRoot<Guid>
{
    public virtual string OrgNo { get; internal set; }
    public virtual string MerchantNo { get; internal set; }
    public virtual string TerminalNo { get; internal set; }
    public virtual string LoginNo { get; internal set; }
    public virtual string SimId { get; internal set; }
    public virtual string UniqueId { get; internal set; }
    public virtual string AuthType { get; internal set; }
    public virtual string AuthContent { get; internal set; }

    protected BfMerchantReport() { }

    public BfMerchantReport(Guid id, string orgNo, string merchantNo, string terminalNo, string loginNo, string simId, string uniqueId,
        string authType, string authContent) : base(id)
    {
        OrgNo = orgNo;
        MerchantNo = merchantNo;
        TerminalNo = terminalNo;
        LoginNo = loginNo;
        SimId = simId;
        UniqueId = uniqueId;
        AuthType = authType;
        AuthContent = authContent;
    }
}

/// <summary>Repository of the BaoFu merchant filings.</summary>
public interface IBfMerchantReportRepository : IRepository<BfMerchantReport, Guid>
{
}
