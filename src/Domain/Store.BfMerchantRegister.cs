using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A merchant's account application at BaoFu and its progress: the application number and
/// contract number the provider sends back, and the open, upload, auth and remit results.
/// </summary>
public class BfMerchantRegister : CreationAuditedAggregateRoot<Guid>
{
    public virtual string OrgNo { get; internal set; }
    public virtual string MerchantNo { get; internal set; }
    public virtual string TerminalNo { get; internal set; }
    public virtual string LoginNo { get; internal set; }
    public virtual string Email { get; internal set; }
    public virtual string ContactMobile { get; internal set; }
    public virtual string MerchantName { get; internal set; }
    public virtual string ApplyNo { get; internal set; }
    public virtual string CorporateName { get; internal set; }
    public virtual string CorporateIdCard { get; internal set; }
    public virtual string RegNo { get; internal set; }
    public virtual string ContractNo { get; internal set; }
    public virtual bool IsOpenAccount { get; internal set; }
    public virtual bool IsUpload { get; internal set; }
    public virtual bool AuthResult { get; internal set; }
    public virtual bool PayResult { get; internal set; }
    /// <summary>Where the provider posts the result; sent again when the application is modified.</summary>
    public virtual string NotifyUrl { get; internal set; }

    protected BfMerchantRegister() { }

    public BfMerchantRegister(Guid id, string orgNo, string merchantNo, string terminalNo, string loginNo, string email, string contactMobile,
        string merchantName, string applyNo, string corporateName, string corporateIdCard, string regNo, string contractNo,
        bool isOpenAccount, bool isUpload, bool authResult, bool payResult) : base(id)
    {
        OrgNo = orgNo;
        MerchantNo = merchantNo;
        TerminalNo = terminalNo;
        LoginNo = loginNo;
        Email = email;
        ContactMobile = contactMobile;
        MerchantName = merchantName;
        ApplyNo = applyNo;
        CorporateName = corporateName;
        CorporateIdCard = corporateIdCard;
        RegNo = regNo;
        ContractNo = contractNo;
        IsOpenAccount = isOpenAccount;
        IsUpload = isUpload;
        AuthResult = authResult;
        PayResult = payResult;
    }
}

/// <summary>Repository of the BaoFu account applications.</summary>
public interface IBfMerchantRegisterRepository : IRepository<BfMerchantRegister, Guid>
{
}
